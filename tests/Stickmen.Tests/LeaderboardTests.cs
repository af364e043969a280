/*
 * Opens a campaign's detail leaderboard from the student main page and checks four things: the
 * ranked rows, a user with no entry, closing the board while it loads, and sharing it as an image.
 * Rows are picked from the last scene dump by their field names and joined with "|", so one string
 * comparison checks both order and content.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class LeaderboardTests {
        /// <summary>
        /// Clicks campaign row #1, opens its leaderboard and waits three seconds for it to load.
        /// </summary>
        static readonly string[] Open = { "click CampaignUnit(Clone)#1", "click DetailLeaderboard", "wait 3" };

        [Fact]
        public void DetailLeaderboardRanksByScoreThenTimeWithTheUsersOwnRow() {
            FakeServer server = FakeServer.Start();
            // Adds a fifth user in school 1 who has only a small score.
            server.State.Users.Add(new User { Id = 5, SchoolId = 1, Username = "student4", Password = "pass4", Nickname = "Dave", Identity = "student", Updated = ServerState.Now() });
            // Each triple is a participant id (also its only member), a score and the seconds
            // used. Ids 1 and 4 tie on 30, so time breaks the tie: 200 s, shown as 03:20, ranks
            // above 300 s, shown as 05:00. 3725 s shows as 01:02:05, while the shorter times show
            // as minutes and seconds only.
            foreach (int[] p in new[] { new[] { 1, 30, 300 }, new[] { 4, 30, 200 }, new[] { 5, 5, 3725 } }) {
                server.State.Participants.Add(new Participant { Id = p[0], Campaign = 1, Members = { p[0] }, Score = p[1], TimeUsed = p[2] });
            }
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(Open).Concat(new[] { "show" }).ToArray());
            string[] rows = output.Substring(output.LastIndexOf("scene:")).Split('\n').Select(l => l.Trim())
                .Where(l => Regex.IsMatch(l, "^(Rank|RankName|UsedTime|Score|Cup|NotInTeam)[: ]")).ToArray();
            // Only the first three ranks carry cups, and the final row repeats Alice as the
            // logged-in user's own row after the ranking.
            Assert.Equal("Rank: 1|RankName: Carol|UsedTime: 03:20|Score: 30|Cup <image GoldCup (0, 0)>"
                + "|Rank: 2|RankName: Alice|UsedTime: 05:00|Score: 30|Cup <image SilverCup (0, 0)>"
                + "|Rank: 3|RankName: Bob|UsedTime: 02:00|Score: 10|Cup <image BronzeCup (0, 0)>"
                + "|Rank: 4|RankName: Dave|UsedTime: 01:02:05|Score: 5"
                + "|Rank: 2|RankName: Alice|UsedTime: 05:00|Score: 30|Cup <image SilverCup (0, 0)>", string.Join("|", rows));
        }

        [Fact]
        public void AUserWithNoEntryGetsANotTakenPartRowWithoutTheCupOfTheBoardBefore() {
            FakeServer server = FakeServer.Start();
            // student2 opens board #1, backs out of it and the detail page, and then opens row
            // #3's board, where they have no entry.
            string output = App.Run(server, App.NewData(), App.Login("student2", "pass2").Concat(Open)
                .Concat(new[] { "click ExitLeaderboard", "click DetailBack", "click CampaignUnit(Clone)#3", "click DetailLeaderboard", "wait 3", "show" }).ToArray());
            string board = output.Substring(output.LastIndexOf("DetailName: Capture the ball"));
            Assert.Contains("RankName: Bob\n  NotInTeam: 未参加", board);
            // The cup shown on the first board must not carry over to the row without an entry.
            Assert.DoesNotContain("Cup <image", board);
        }

        [Fact]
        public void ABoardExitedWhileItLoadsStaysClosedAndOpensAgainLater() {
            FakeServer server = FakeServer.Start();
            // Opens the board a second time and exits at once while it loads; the first show must
            // not have the board back, and a later open must still load its rows.
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(Open)
                .Concat(new[] { "click DetailLeaderboard", "click ExitLeaderboard", "wait 2", "show", "click DetailLeaderboard", "wait 3", "show" }).ToArray());
            string[] shown = output.Split("scene: ").Skip(1).ToArray();
            Assert.DoesNotContain("ExitLeaderboard", shown[0]);
            Assert.Contains("RankName: Bob", shown[1]);
        }

        [Fact]
        public void ShareWritesTheClippedAreaAsPngAndHandsItsPathToTheNativeApp() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            string output = App.Run(server, data, App.Login("student1", "pass1").Concat(Open).Concat(new[] { "click ShareLeaderboard", "wait 0.5" }).ToArray());
            // The quoted argument of the native share call is the path of the written PNG.
            Match share = Regex.Match(output, "native: ARModuleBridge.OnImageShare\\(\"([^\"]+)\"\\)");
            Assert.True(share.Success, output);
            string file = share.Groups[1].Value;
            Assert.StartsWith(Path.Combine(data, "cache", "share"), file);
            byte[] png = File.ReadAllBytes(file);
            // A PNG file starts with byte 0x89 followed by "PNG".
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            // Bytes 16 to 23 are the IHDR chunk's width and height as big-endian 32-bit numbers,
            // placed after the 8-byte signature and the chunk's length and type fields.
            Assert.Equal(new byte[] { 0, 0, 3, 232, 0, 0, 5, 120 }, png.Skip(16).Take(8)); // 1000 x 1400
        }
    }
}
