using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class ARTests {
        static string[] ScanGate(params string[] then) {
            return App.Login("student1", "pass1").Concat(new[] { "tap UIMainPageNavigation.navToARScan", "wait 2", "scan ar_gate" }).Concat(then).ToArray();
        }

        [Fact]
        public void ScanningAPictureDownloadsAndPlaysItsVideoWithItsComments() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            string output = App.Run(server, data, ScanGate("wait 3", "show"));
            string shown = output.Substring(output.LastIndexOf("scene: AR_SCAN"));
            Assert.Contains("VideoPlayer ready.", output);
            Assert.Contains("Barrage(Clone): Nice gate!", shown);
            Assert.Contains("Barrage(Clone): Built in 1920.", shown);
            Assert.DoesNotContain("VideoIcon", shown);
            Assert.Single(Directory.GetFiles(data, "*.mp4", SearchOption.AllDirectories));
            Assert.Single(Directory.GetFiles(data, "*.jpg", SearchOption.AllDirectories));
            Assert.Contains("video/gate.mp4", File.ReadAllText(Path.Combine(data, "video_thumb.txt")));
        }

        [Fact]
        public void SendingACommentPostsItAndAnEmptyOneIsRefused() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), ScanGate("wait 0.5", "tap StickmenGameController.OnSendBarrage", "show",
                "type CommentInput Lovely gate", "tap StickmenGameController.OnSendBarrage", "wait 1", "show"));
            int second = output.LastIndexOf("scene: AR_SCAN");
            Assert.Contains("CommentHint: 评论内容不能为空", output.Substring(0, second));
            Assert.Contains("CommentHint: 评论发送成功", output.Substring(second));
            Assert.Contains(server.State.Comments, c => c.ArId == 1 && c.Uid == 1 && c.Text == "Lovely gate");
        }
    }
}
