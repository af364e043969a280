/*
 * Logs in through the login scene and checks where the player lands. A successful login must reach
 * StudentMain and leave a cookie file and a target XML in the data directory. The screen must keep
 * running while the server is held, and a student must reach the student scene after another
 * account logged out.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class LoginTests {
        [Fact]
        public void LoginWalksFromOnLoginToTheStudentScene() {
            FakeServer server = FakeServer.Start();
            // A password containing a quote and a backslash must reach the server unchanged for
            // the login to succeed.
            server.State.Users.Find(u => u.Id == 1).Password = "pa\"ss\\1";
            string data = App.NewData();
            string output = App.Run(server, data, App.Login("student1", "pa\"ss\\1").Concat(new[] { "show" }).ToArray());
            Assert.Contains("scene: StudentMain", output);
            Assert.True(File.Exists(Path.Combine(data, "cookie")));
            Assert.Contains(Directory.GetFiles(data, "*.xml", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("ImageTarget"));
        }

        [Fact]
        public void TheLoginScreenRunsOnWhileTheServerIsSlowToAnswer() {
            FakeServer server = FakeServer.Start();
            Task<string> run;
            lock (server.State) {
                // Take(4) keeps the login commands up to the tap and drops their seven-second
                // wait, so the first show comes one second in, while the server is still blocked
                // by this lock.
                run = Task.Run(() => App.Run(server, App.NewData(), App.Login("student1", "pass1").Take(4).Concat(new[] { "wait 1", "show", "wait 15", "show" }).ToArray()));
                Thread.Sleep(8000); // the server answers nothing until then
            }
            string[] shows = run.Result.Split("scene: ");
            // shows[1] is the first dump, still on the login screen with the waiting hint, and
            // shows[2] must open on StudentMain.
            Assert.Contains("Hint: 正在登录，请稍候…", shows[1]);
            Assert.StartsWith("StudentMain", shows[2]);
        }

        [Fact]
        public void AStudentLoggingInAfterAnOtherPermissionUserLoggedOutGetsTheStudentScene() {
            FakeServer server = FakeServer.Start();
            // student3 logs in and then logs out through the second option label and OK, after
            // which student2 logs in on the same login screen.
            string output = App.Run(server, App.NewData(), App.Login("student3", "pass3").Concat(new[] {
                "show", "click Options", "click OptionLabel(Clone)#2", "press OkButton", "wait 2",
                "type UserName student2", "type Password pass2", "tap StickmenLoginController.OnLogin", "wait 7", "show" }).ToArray());
            string[] scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).Select(l => l.Trim()).ToArray();
            // Exactly two scene lines are expected: student3's landing on MainScene and student2's
            // StudentMain.
            Assert.Equal(new[] { "scene: MainScene", "scene: StudentMain" }, scenes);
        }
    }
}
