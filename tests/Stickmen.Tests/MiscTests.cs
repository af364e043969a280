/*
 * Covers two flows: clearing the user and campaign caches after entering a quiz, and the
 * picture-find game reacting to a scan of its target.
 */
using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class MiscTests {
        [Fact]
        public void ClearingTheCachesRemovesOnlyTheUserAndCampaignFiles() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            // student2 enters campaign 1's quiz, goes back to the native UI and presses both clear
            // buttons.
            string output = App.Run(server, data, App.Login("student2", "pass2").Concat(new[] {
                "click CampaignUnit(Clone)", "wait 0.5", "click EnterCampaign", "type CampaignCode 1111", "click CommitCode", "wait 5", "show",
                "tap BackToNative.SwitchToNativeUI true", "wait 1", "click ClearUserCache", "click ClearCampaignCache" }).ToArray());
            Assert.Contains("scene: QA_Game", output);
            string[] files = Directory.GetFiles(data, "*", SearchOption.AllDirectories);
            // The user and campaign cache files must be gone, while the campaign's target XML and
            // the cookie stay.
            Assert.DoesNotContain(files, f => f.EndsWith("userCache.bin") || f.EndsWith("UserLists.bin") || f.EndsWith(".quest") || f.EndsWith(".data"));
            Assert.Contains(files, f => f.Contains("Campaign") && f.EndsWith(".xml"));
            Assert.Contains(files, f => f.EndsWith("cookie"));
        }

        [Fact]
        public void ThePictureFindGameShowsTheFoundStepWhenItsTargetIsScanned() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(new[] {
                "tap EnterVuforiaTest.LoadTargetScene PicFind", "tap IndoorPicFindGame.doStartFind", "show", "scan picfind_painting", "show" }).ToArray());
            // `found` starts at the last PicFind dump, the one after the scan, and the text before
            // it holds the hint shown while searching.
            string found = output.Substring(output.LastIndexOf("scene: PicFind"));
            Assert.Contains("ScanHint", output.Substring(0, output.LastIndexOf("scene: PicFind")));
            Assert.Contains("TipWords: 找到了！", found);
            Assert.Contains("Quit <button>", found);
            Assert.Contains("Correct <image", found);
            // The find button must be gone once the target was found.
            Assert.DoesNotContain("Find <button>", found);
        }
    }
}
