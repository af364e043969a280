/*
 * Tests the offline video list, which the app builds from video files in its data folder. One test
 * checks which files are listed, and one checks that a downloaded video is found again in a second
 * run on the same folder. A third checks that deleting an entry removes both the video and its
 * thumbnail from disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class VideoTests {
        /// <summary>
        /// Opens the offline video page from the main navigation and dumps it after 1.5 s.
        /// </summary>
        static readonly string[] OfflineVideos = { "tap UIMainPageNavigation.navToOfflineVideo", "wait 1.5", "show" };

        [Fact]
        public void TheListShowsTheVideoFilesUnderTheDataFolder() {
            string data = App.NewData();
            Directory.CreateDirectory(Path.Combine(data, "saved"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "files/video/gate.mp4"), Path.Combine(data, "saved/a.mp4"));
            // A ".MP4" file and a .txt file sit next to a ".mp4" one, so exactly two entries show
            // that the extension match ignores case and other files are skipped.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "files/video/tree.mp4"), Path.Combine(data, "saved/b.MP4"));
            File.WriteAllText(Path.Combine(data, "saved/notes.txt"), "not a video");
            string output = App.Run(FakeServer.Start(), data, App.Login("student1", "pass1").Concat(OfflineVideos).ToArray());
            string shown = output.Substring(output.LastIndexOf("scene: Video_List_View"));
            Assert.Equal(2, Regex.Matches(shown, "Preview <button>").Count);
            Assert.DoesNotContain("NoVideoHint", shown);
        }

        [Fact]
        public void ADownloadedVideoPlaysAfterARestartWithItsFilesFoundAgain() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            // The first run scans ar_gate as student2, which gets the video downloaded into the
            // data folder.
            App.Run(server, data, App.Login("student2", "pass2").Concat(new[] { "tap UIMainPageNavigation.navToARScan", "wait 2", "scan ar_gate", "wait 3" }).ToArray());
            // The second run reuses the same folder and server without login commands.
            string output = App.Run(server, data, new[] { "wait 6" }.Concat(OfflineVideos).Concat(new[] { "click Preview#1", "wait 2", "show" }).ToArray());
            // No download message means the files already on disk were used; the preview is a
            // local file and the duration is read from the video.
            Assert.DoesNotContain("Net: Downloading", output);
            Assert.Contains("Preview <image file:", output);
            Assert.Contains("TotalTime: 00:08", output.Substring(output.LastIndexOf("scene: Video_List_View")));
        }

        [Fact]
        public void DeletingAVideoRemovesItAndItsThumbnail() {
            string data = App.NewData();
            string output = App.Run(FakeServer.Start(), data, App.Login("student3", "pass3").Concat(new[] {
                "tap UIMainPageNavigation.navToARScan", "wait 2", "scan ar_gate", "wait 1", "scan ar_library", "wait 1", "key Escape", "wait 1",
            }).Concat(OfflineVideos).Concat(new[] { "click Delete", "wait 0.5", "show" }).ToArray());
            // Splitting on the list scene gives the dump before Delete in lists[1] and after it in
            // lists[2]; lists[0] is everything before the first list.
            string[] lists = output.Split("scene: Video_List_View");
            Assert.Equal(2, Regex.Matches(lists[1], "Preview <image file:").Count);
            Assert.Single(Regex.Matches(lists[2], "Preview <image "));
            // After deleting one of the two scanned videos, one .mp4 and one .jpg thumbnail remain
            // anywhere under the data folder.
            Assert.Single(Directory.GetFiles(data, "*.mp4", SearchOption.AllDirectories));
            Assert.Single(Directory.GetFiles(data, "*.jpg", SearchOption.AllDirectories));
        }
    }
}
