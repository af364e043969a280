/*
 * Tests the options page's profile row by logging in as student1 and editing the profile. Each
 * test sends a few commands and saves, then reads both the server state and the app's screen dump.
 * A new nickname must reach the user record and the header. A natively picked image must be
 * uploaded and then shown from the server's URL.
 */
using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class ProfileTests {
        /// <summary>
        /// Every run logs in, opens the first cloned option label, applies the given commands, then
        /// clicks ProfileSave and waits 1.5 s before the single "show" the tests read.
        /// </summary>
        static string Run(FakeServer server, params string[] commands) {
            return App.Run(server, App.NewData(), App.Login("student1", "pass1")
                .Concat(new[] { "click Options", "click OptionLabel(Clone)" }).Concat(commands).Concat(new[] { "click ProfileSave", "wait 1.5", "show" }).ToArray());
        }

        [Fact]
        public void ANewNicknameIsSavedOnTheServerAndShownInTheHeader() {
            FakeServer server = FakeServer.Start();
            string output = Run(server, "type RowContent Alicia");
            // User Id 1 is the account the run logged in with, so the save must have reached the
            // server record.
            Assert.Equal("Alicia", server.State.Users.Find(u => u.Id == 1).Nickname);
            Assert.Contains("m_UserName: Alicia", output);
            Assert.Contains("RowContent [Alicia]", output);
        }

        [Fact]
        public void APortraitPickedNativelyIsUploadedAndLoaded() {
            FakeServer server = FakeServer.Start();
            string png = Path.Combine(App.NewData(), "me.png");
            // A 4x3 texture encoded to PNG gives real image bytes whose upload can be compared
            // byte for byte.
            byte[] bytes = new UnityEngine.Texture2D(4, 3).EncodeToPNG();
            File.WriteAllBytes(png, bytes);
            // Clicking RowImage only issues the native picker call; the "send" command then
            // delivers the file path to UserInfoPage.setPortraitUpdate, as the native side's reply
            // would.
            string output = Run(server, "click RowImage", "send UserInfoPage setPortraitUpdate " + png);
            Assert.Contains("native: currentActivity.pickPortraitImage(\"UserInfoPage\", \"setPortraitUpdate\")", output);
            User me = server.State.Users.Find(u => u.Id == 1);
            // The upload is stored under files/uploads/, and the same key is used in Uploads and
            // as the portrait's path after BaseUrl.
            Assert.StartsWith("files/uploads/", me.Image);
            Assert.Equal(bytes, server.State.Uploads[me.Image]);
            Assert.Contains("m_Portrait <image " + server.BaseUrl + me.Image, output);
        }
    }
}
