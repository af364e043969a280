/*
 * Enters a campaign by its code from the student main page and checks both outcomes. The right
 * code joins campaign 1, downloads its videos under Campaign/1 and loads the quiz scene. A wrong
 * code shows the failure notice, stays on StudentMain with the code still typed, and leaves user 1
 * out of the joined list. Enter clicks the campaign row, commits the code and waits two seconds
 * before printing.
 */
using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class EntranceTests {
        static string Enter(FakeServer server, string data, string code) {
            return App.Run(server, data, App.Login("student1", "pass1").Concat(new[] {
                "click CampaignUnit(Clone)", "click EnterCampaign", "type CampaignCode " + code, "click CommitCode", "wait 2", "show" }).ToArray());
        }

        [Fact]
        public void TheRightCodeJoinsDownloadsAndLoadsQAGame() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            string output = Enter(server, data, "1111");
            Assert.Contains("scene: QA_Game", output);
            // User 1 is the student1 account that logged in.
            Assert.Contains(1, server.State.Campaign(1).Joined);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(data, "Campaign", "1"), "*.mp4", SearchOption.AllDirectories));
        }

        [Fact]
        public void AWrongCodeShowsThePasswordErrorAndStays() {
            FakeServer server = FakeServer.Start();
            string output = Enter(server, App.NewData(), "9999");
            Assert.Contains("notification: notification StickmenNotification: 加入失败。活动码错误", output);
            Assert.Contains("scene: StudentMain", output);
            Assert.Contains("CampaignCode [9999]", output);
            Assert.DoesNotContain(1, server.State.Campaign(1).Joined);
        }
    }
}
