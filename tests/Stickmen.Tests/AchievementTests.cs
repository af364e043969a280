/*
 * Checks the achievements page. A native step count given before login must unlock the first
 * walking level, show its notice with a sound, and be saved in the user's custom key-value data on
 * the fake server. Progress already kept on the server must come back after a login. Page prints
 * the page after login and strips carriage returns so expectations containing \n match on any
 * platform.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class AchievementTests {
        /// <summary>
        /// Commands in `before` run ahead of the login, so native values are set before the player
        /// reads them.
        /// </summary>
        static string Page(FakeServer server, params string[] before) {
            string output = App.Run(server, App.NewData(), before.Concat(App.Login("student1", "pass1")).Concat(new[] { "click Achievements", "show" }).ToArray());
            return output.Replace("\r", "");
        }

        [Fact]
        public void OutdoorStepsPastTheFirstWalkingLevelUnlockItAndAreSubmitted() {
            FakeServer server = FakeServer.Start();
            string page = Page(server, "native GetOutdoorStepsCount 600");
            Assert.Contains("notification AchievementNotification: Walker\nAudioSource.Play", page);
            Assert.Matches(@"AchievementTitle: Walker\n  AchievementDate: \d+\.\d+\.\d+获得", page);
            Assert.Contains("AchievementProgress: 1100/10000Walk 10000 steps", page);
            // User 1's stored "achievement" object holds an "unlock" list of uids and a "progress"
            // list of type and number pairs.
            JToken saved = server.State.Users.Find(u => u.Id == 1).CustomKeyValue["achievement"];
            Assert.Contains(saved["unlock"], u => (int)u["uid"] == 1);
            Assert.Contains(saved["progress"], p => (int)p["type"] == 0 && (int)p["number"] == 1100);
        }

        [Fact]
        public void ExitRemovesTheUnlockNoticeAfterItsHideTime() {
            string output = App.Run(FakeServer.Start(), App.NewData(), new[] { "native GetOutdoorStepsCount 600" }.Concat(App.Login("student1", "pass1"))
                .Concat(new[] { "tap AchievementNotification.exit", "show", "wait 1.5", "show" }).ToArray());
            // Skipping the text before the first header leaves shown[0] as the show right after
            // exit was tapped and shown[1] as the show 1.5 seconds later.
            string[] shown = output.Split("scene: ").Skip(1).ToArray();
            Assert.Contains("UnlockIcon <image walk_copper", shown[0]);
            Assert.DoesNotContain("UnlockIcon", shown[1]);
        }

        [Fact]
        public void ALoginRestoresTheProgressKeptOnTheServer() {
            FakeServer server = FakeServer.Start();
            // Seeds one unlocked uid and a type 2 progress of 3 before the player logs in.
            server.State.Users.Find(u => u.Id == 1).CustomKeyValue = JToken.Parse(
                "{\"achievement\":{\"unlock\":[{\"uid\":5,\"date\":\"2024.5.6\"}],\"progress\":[{\"type\":2,\"number\":3}]}}");
            string page = Page(server);
            Assert.Contains("AchievementTitle: Thinker\n  AchievementDate: 2024.5.6获得", page);
            Assert.Contains("AchievementProgress: 3/20Answer 20 questions", page);
            // A walking level with no stored progress shows 0 as its count.
            Assert.Contains("AchievementProgress: 0/1000Walk 1000 steps", page);
        }
    }
}
