/*
 * Runs the outdoor campaigns that hand control to the native app and back. One test covers the
 * team hunt's entrance, a question chosen natively, and a return after the answer. Another covers
 * a resume with no scene name, and a third covers a teacher starting and stopping the capture
 * ball. The first test sets the device time zone so the start time sent to the native app can be
 * checked.
 */
using System;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class OutdoorTests {
        [Fact]
        public void EntranceLoadsQAGameOnTheNativeAppsQuestionAndComesBack() {
            FakeServer server = FakeServer.Start();
            DateTime start = new DateTime(DateTime.Now.Year - 1, 7, 1, 12, 0, 0); // summer time on the device
            // Puts the start on a summer date of the previous year, at noon.
            server.State.Campaign(2).Start = start;
            // student2 is in the Red Team of the outdoor team hunt (campaign 2), the running campaign that started first
            string output = App.Run("Europe/Berlin", server, App.NewData(), App.Login("student2", "pass2").Concat(new[] {
                "click CampaignUnit(Clone)#3", "click EnterCampaign", "type CampaignCode 2222", "click CommitCode", "wait 3",
                "tap UICampaignEntrance.enterCampaignScene", "wait 1", "show",
                "native GetQuestionIndex 201", "native GetNextSceneName QA_Game", "wait 0.5", "native GetNextSceneName", "wait 1", "show",
                "click Answer#1", "tap QAGame.onSubmitUserAnswer", "wait 2", "show" }).ToArray());
            int entrance = output.IndexOf("scene: Entrance");
            int game = output.IndexOf("QuestionText: What colour is the sky?");
            // The native transfer call must come first, then the Entrance scene, then the question
            // chosen natively as 201.
            Assert.True(output.IndexOf("native: ARModuleBridge.CallTransToNavitePage(1, 2, ") > 0 && entrance > 0 && game > entrance);
            // The expected start_time is the campaign start read as Berlin local time with that
            // moment's offset, given in Unix seconds.
            Assert.Contains("\"start_time\":" + new DateTimeOffset(start, TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin").GetUtcOffset(start)).ToUnixTimeSeconds() + ",", output);
            // The answered report for question 201 must come after the question was shown, and
            // Entrance must appear again after it.
            int back = output.IndexOf("\"id\":201,\"answered\":true");
            Assert.True(back > game && output.IndexOf("scene: Entrance", back) > back);
            // The right answer adds 10 points to team 100 on the server.
            Assert.Equal(10, server.State.Team(100).Score);
        }

        [Fact]
        public void AResumeWithNoSceneNamedByTheNativeAppGoesBackToMainSceneASecondLater() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), App.Login("student2", "pass2").Concat(new[] {
                "click CampaignUnit(Clone)#2", "click EnterCampaign", "type CampaignCode 2222", "click CommitCode", "wait 3",
                "tap UICampaignEntrance.enterCampaignScene", "wait 1", "pause", "wait 2", "resume", "wait 0.5", "show", "wait 1.5", "show" }).ToArray());
            string[] scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).Select(l => l.Trim()).ToArray();
            Assert.Equal(new[] { "scene: Entrance", "scene: MainScene" }, scenes);
        }

        [Fact]
        public void TheTeacherStartsAndStopsTheCaptureBall() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), App.Login("teacher1", "teach1").Concat(new[] {
                "click CampaignUnit(Clone)#3", "click CaptureBall", "wait 1", "show", "click StartBall", "wait 1",
                "tap UICampaignDetailManager.enterOutdoorCaptureBallSet", "wait 1", "show", "click StopBall", "wait 1", "show" }).ToArray());
            // Takes the indented BallState lines and drops their 13-character prefix, two spaces
            // plus "BallState: ", leaving only the state.
            string[] states = output.Split('\n').Where(l => l.StartsWith("  BallState: ")).Select(l => l.Substring(13).Trim()).ToArray();
            Assert.Equal(new[] { "停止", "进行中", "停止" }, states);
            // Campaign 5's ball must be stopped on the server at the end.
            Assert.False(server.State.Campaign(5).BallRunning);
        }
    }
}
