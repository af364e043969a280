/*
 * Checks the student main page after login. It must show a row with name and state for each of the
 * fake server's campaigns and log out through a confirmed options menu. It must send the user back
 * to Login when the same account logs in elsewhere. Student puts the login commands ahead of each
 * test's own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class MainPageTests {
        static string[] Student(params string[] commands) {
            return App.Login("student1", "pass1").Concat(commands).ToArray();
        }

        [Fact]
        public void LoginShowsARowForEachOfTheSchoolsCampaigns() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), Student("show"));
            Assert.Contains("scene: StudentMain", output);
            foreach (Campaign c in server.State.Campaigns) {
                Assert.Contains("CampaignName: " + c.Name, output);
            }
            // The seeded campaigns cover all three state labels.
            Assert.Contains("CampaignState: 进行中", output);
            Assert.Contains("CampaignState: 未开始", output);
            Assert.Contains("CampaignState: 结束", output);
        }

        [Fact]
        public void LogOutAsksToConfirmAndOkEndsTheSessionAtLogin() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), Student("click Options", "click OptionLabel(Clone)#2", "press OkButton", "wait 1", "show"));
            Assert.Contains("是否要退出当前帐号？ [OkButton:确定] [CancelButton:取消]", output);
            // The last scene line must be Login, and the server must have cleared the user's
            // session.
            Assert.EndsWith("scene: Login", output.Split('\n').Last(l => l.StartsWith("scene: ")).Trim());
            Assert.Null(server.State.Users.Single(u => u.Username == "student1").Session);
        }

        [Fact]
        public void ASecondLoginElsewhereShowsTheConflictAndReachesLogin() {
            FakeServer server = FakeServer.Start();
            User user = server.State.Users.Single(u => u.Username == "student1");
            // The run is on a task so the test can log the same account in again while the player
            // is on the main page.
            Task<string> run = Task.Run(() => App.Run(server, App.NewData(), Student("wait 5", "drag CampaignScroll 200", "wait 1", "show",
                "tap UINotification.HideNotification false", "wait 1", "show")));
            // Waits up to 30 s for the player's login to give the user a session, reading it under
            // the lock that guards the server state.
            SpinWait.SpinUntil(() => { lock (server.State) return user.Session != null; }, 30000);
            Thread.Sleep(6000); // the player is on the main page by then, and pulls the list 5 s later
            using (HttpClient http = new HttpClient()) {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "student1", ["password"] = "pass1" });
                // Posts the same credentials as a form to the login API, which gives the account a
                // new session that the player's later list pull runs into.
                Assert.True(http.PostAsync(server.BaseUrl + "api/users/login", form).Result.IsSuccessStatusCode);
            }
            string output = run.Result;
            Assert.Contains("notification: notification StickmenNotification: 检测到多个设备在线", output);
            Assert.EndsWith("scene: Login", output.Split('\n').Last(l => l.StartsWith("scene: ")).Trim());
        }
    }
}
