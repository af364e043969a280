/*
 * Drives the player process through the AR scan page against a fake server and checks the printed
 * scene dumps, the data directory or the server's state. Each test logs in, opens the scan page
 * and points the camera at the gate picture before running its own commands. Output is cut at the
 * "scene: AR_SCAN" markers so that each assertion looks at a single show. One test stops the
 * server partway through a run to see how a comment that never arrives is shown.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class ARTests {
        /// <summary>
        /// Joins the login commands, the tap to the scan page, a two-second wait so the scene is up
        /// before the camera sees "ar_gate", and then the caller's commands in order.
        /// </summary>
        static string[] ScanGate(params string[] then) {
            return App.Login("student1", "pass1").Concat(new[] { "tap UIMainPageNavigation.navToARScan", "wait 2", "scan ar_gate" }).Concat(then).ToArray();
        }

        [Fact]
        public void ScanningAPictureDownloadsAndPlaysItsVideoWithItsComments() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            string output = App.Run(server, data, ScanGate("wait 3", "show", "scan ar_library", "wait 3", "show"));
            // Splitting on the scene header leaves shows[0] as everything before the first show,
            // shows[1] as the show after the gate's video played, and shows[2] as the show after
            // ar_library was scanned.
            string[] shows = output.Split("scene: AR_SCAN");
            string shown = shows[1];
            Assert.DoesNotContain("Nice gate!", shows[2]); // the gate's video goes off with its picture
            Assert.Contains("VideoPlayer ready.", output);
            Assert.Contains("Barrage(Clone): Nice gate!", shown);
            Assert.Contains("Barrage(Clone): Built in 1920.", shown);
            Assert.DoesNotContain("VideoIcon", shown);
            // Both pictures were scanned, so two .mp4 files and two .jpg files are expected
            // anywhere under the data directory, subfolders included.
            Assert.Equal(2, Directory.GetFiles(data, "*.mp4", SearchOption.AllDirectories).Length);
            Assert.Equal(2, Directory.GetFiles(data, "*.jpg", SearchOption.AllDirectories).Length);
            Assert.Contains("video/gate.mp4", File.ReadAllText(Path.Combine(data, "video_thumb.txt")));
        }

        [Fact]
        public void AVideoWhoseDownloadFailedShowsItsErrorWhenItsPictureIsFoundAgain() {
            FakeServer server = FakeServer.Start();
            // Points the first AR entry's video at a file path, and the test then asserts that a
            // video error hint appears once the gate is found again after scanning the library.
            server.State.Ar[0].Video = "files/video/missing.mp4";
            string output = App.Run(server, App.NewData(), ScanGate("wait 2", "scan ar_library", "wait 1", "scan ar_gate", "wait 1", "show"));
            Assert.DoesNotContain("NullReferenceException", output);
            // Only the text from the last dump on is checked, which is the show after the gate
            // picture was scanned a second time.
            Assert.Contains("VideoHint: 视频播放出错", output.Substring(output.LastIndexOf("scene: AR_SCAN")));
        }

        [Fact]
        public void EscapeFromTheLocalVideoPageGoesBackToScanningOnly() {
            string[] openAndBack = { "click LocalVideos", "wait 0.5", "key Escape", "wait 1" }; // a frame runs one or two fixed steps
            // Repeats the open-and-Escape sequence three times as one flat command list and ends
            // with a single show, so the last dump must still be the scan page without the quit
            // dialog.
            string output = App.Run(FakeServer.Start(), App.NewData(), ScanGate(Enumerable.Repeat(openAndBack, 3).SelectMany(c => c).Concat(new[] { "show" }).ToArray()));
            Assert.DoesNotContain("QuitTitle", output.Substring(output.LastIndexOf("scene: AR_SCAN")));
        }

        [Fact]
        public void SendingACommentPostsItAndAnEmptyOneIsRefused() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), ScanGate("wait 0.5", "tap StickmenGameController.OnSendBarrage", "show",
                "type CommentInput Lovely \"gate\" \\o/", "tap StickmenGameController.OnSendBarrage", "wait 1", "show"));
            // The text before `second` holds the show after the empty send, and the text after it
            // holds the show after the typed comment was sent.
            int second = output.LastIndexOf("scene: AR_SCAN");
            Assert.Contains("CommentHint: 评论内容不能为空", output.Substring(0, second));
            Assert.Contains("CommentHint: 评论发送成功", output.Substring(second));
            // The comment contains a quote and a backslash, and the server must store it unchanged
            // for AR entry 1 and user 1.
            Assert.Contains(server.State.Comments, c => c.ArId == 1 && c.Uid == 1 && c.Text == "Lovely \"gate\" \\o/");
        }

        [Fact]
        public void ACommentThatDoesNotReachTheServerIsNotShownAsSent() {
            FakeServer server = FakeServer.Start();
            StringWriter log = new StringWriter();
            // The server writes its log from its own threads while this test reads it, so reads
            // lock the same synchronized writer.
            TextWriter synced = TextWriter.Synchronized(log);
            server.Log = synced;
            Task<string> run = Task.Run(() => App.Run(server, App.NewData(), ScanGate("wait 5", "type CommentInput Lovely gate", "tap StickmenGameController.OnSendBarrage", "wait 1", "show")));
            // Waits up to a minute for the player to fetch AR entry 1's comments, which shows the
            // gate page is up, and then stops the server so the comment posted afterwards cannot
            // get through.
            Assert.True(SpinWait.SpinUntil(() => { lock (synced) { return log.ToString().Contains("GET /api/ar/1/comment"); } }, 60000));
            server.Stop();
            string shown = run.Result.Substring(run.Result.LastIndexOf("scene: AR_SCAN"));
            Assert.DoesNotContain("评论发送成功", shown);
            // The typed text must stay in the input box, shown in brackets.
            Assert.Contains("CommentInput [Lovely gate]", shown);
        }
    }
}
