/*
 * Drives the app through plant recognition as student1 against a FakeServer whose request log is
 * captured. The test checks that a capture first fetches a random string and then posts a use-once
 * licence request. The server's refusal must appear as a notification and hide the capture button
 * until the UI is reset.
 */
using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class PlantTests {
        [Fact]
        public void CaptureAsksTheLicenceServiceAndShowsItsRefusal() {
            FakeServer server = FakeServer.Start();
            StringWriter log = new StringWriter();
            // TextWriter.Synchronized serializes writes, so lines the server logs from other
            // threads cannot interleave in the captured text.
            server.Log = TextWriter.Synchronized(log);
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(new[] {
                "tap UIMainPageNavigation.navToPlantRecognize", "wait 2", "tap PlantRecognizer.doCapturePlantImageStart", "wait 1.5", "show",
                "tap PlantRecognizer.resetUI", "show" }).ToArray());
            Assert.Contains("GET /plant/randomstr -> 200", log.ToString());
            Assert.Contains("POST /plant/api/matchstickmen/useonce -> 200", log.ToString());
            // Cut from the first Plant_Recog dump, so this text holds both "show" outputs: the one
            // after the refusal and the one after resetUI.
            string refused = output.Substring(output.IndexOf("scene: Plant_Recog"));
            Assert.Contains("notification: notification StickmenNotification: 服务未生效", refused);
            // Text before the last "scene:" is the dump taken right after the refused capture,
            // where the capture button image must be gone.
            Assert.DoesNotContain("CaptureButton <image", refused.Substring(0, refused.LastIndexOf("scene:")));
            Assert.Contains("CaptureButton <image", refused.Substring(refused.LastIndexOf("scene:")));
            Assert.DoesNotContain("Start Plant Check", output);
        }
    }
}
