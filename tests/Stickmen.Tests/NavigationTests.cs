/*
 * Checks two pieces of main-page navigation. One is loading the plant-recognition scene and
 * returning from it with Escape. The other is the version text built from native values and hidden
 * by three taps.
 */
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class NavigationTests {
        [Fact]
        public void NavToPlantRecognizeRaisesTheBarLoadsTheSceneAndEscapeComesBack() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(new[] {
                "tap UIMainPageNavigation.navToPlantRecognize", "wait 0.1", "show", "wait 2", "show", "key Escape", "wait 1", "show" }).ToArray());
            // The show 0.1 s after the tap must catch the loading bar partway, with a value of 0.1
            // or more and below 1.
            Assert.Matches(@"LoadingBar <slider 0\.[1-9]", output);
            string[] scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).Select(l => l.Trim()).ToArray();
            // Escape from Plant_Recog lands on MainScene rather than StudentMain.
            Assert.Equal(new[] { "scene: StudentMain", "scene: Plant_Recog", "scene: MainScene" }, scenes);
        }

        [Fact]
        public void VersionTextReadsTheNativeVersionAndHidesAfterThreeTaps() {
            FakeServer server = FakeServer.Start();
            string[] toggle = Enumerable.Repeat("tap AppVersionInfo.toggleShow", 3).ToArray();
            string output = App.Run(server, App.NewData(), new[] { "native GetAppNativeVersion 1.2.3", "native GetBundleVersionCode 45" }
                .Concat(App.Login("student1", "pass1")).Concat(new[] { "show" }).Concat(toggle).Concat(new[] { "show" }).ToArray());
            string[] shows = output.Split("scene: ");
            // The second-to-last dump comes before the three taps, and the last comes after them.
            Assert.Contains("VersionText: 1.2.3 Build:45", shows[shows.Length - 2]);
            Assert.DoesNotContain("VersionText", shows[shows.Length - 1]);
        }
    }
}
