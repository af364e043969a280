/*
 * Plays the campaign-1 quiz in the QA_Game scene and checks both what the player prints and what
 * the fake server records. The cases are a right answer's mark and score, a scan question that
 * completes only on its own picture, the length of each countdown digit, the expired page and the
 * time-up page. Most tests seed the server's campaign or unit state before the run to reach their
 * case. They then cut the output at a marker to compare what appeared before and after a step.
 */
using System;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class GameTests {
        /// <summary>Logs in, enters the indoor quiz (campaign 1) with its code and runs the commands in QA_Game.</summary>
        static string Play(FakeServer server, string user, string password, params string[] commands) {
            // The seven-second wait covers the transition into QA_Game before the caller's
            // commands run.
            return App.Run(server, App.NewData(), App.Login(user, password).Concat(new[] {
                "click CampaignUnit(Clone)", "click EnterCampaign", "type CampaignCode 1111", "click CommitCode", "wait 7" }).Concat(commands).ToArray());
        }

        [Fact]
        public void ARightAnswerShowsTheMarkAndTheServersScore() {
            FakeServer server = FakeServer.Start();
            // Picks the answer labelled "Answer#2", which the test expects to read "B、8" and to be
            // right, worth 10 points in user 1's unit on the server.
            string output = Play(server, "student1", "pass1", "show", "click Answer#2", "tap QAGame.onSubmitUserAnswer", "wait 0.5", "show");
            Assert.Contains("QuestionText: How many legs has a spider?", output);
            Assert.Contains("AnswerText: B、8", output);
            Assert.Contains("Mark <image right", output);
            Assert.Contains("TotalScore: 10", output);
            Assert.Equal(10, server.State.Unit(server.State.Campaign(1), 1).Score);
        }

        [Fact]
        public void AScanQuestionCompletesOnItsOwnTargetOnly() {
            FakeServer server = FakeServer.Start();
            server.State.Unit(server.State.Campaign(1), 2).Answered.Add(102); // student2 is left with the scan question
            string output = Play(server, "student2", "pass2", "click FindButton", "scan q_bell", "wait 1", "show",
                "scan q_statue", "wait 1", "show", "wait 2", "show");
            // Cuts the output where q_statue was scanned: before that point, scanning q_bell must
            // have left the scan hint without the finish text, and the finish text must appear
            // only after it.
            int statue = output.IndexOf("Vuforia: scan q_statue");
            Assert.True(statue > 0);
            Assert.Contains("ScanHint", output.Substring(0, statue));
            Assert.DoesNotContain("FinishText", output.Substring(0, statue));
            Assert.Contains("FinishText: 恭喜完成全部题目", output.Substring(statue));
            Assert.Contains("Score: 40", output);
            Assert.Equal(40, server.State.Unit(server.State.Campaign(1), 2).Score);
        }

        [Fact]
        public void EachDigitOfTheTransitionCountdownShowsForOneSecond() {
            FakeServer server = FakeServer.Start();
            string output = App.Run(server, App.NewData(), App.Login("student1", "pass1").Concat(new[] {
                "click CampaignUnit(Clone)", "click EnterCampaign", "type CampaignCode 1111", "click CommitCode" })
                .Concat(Enumerable.Repeat(new[] { "wait 0.1", "show" }, 60).SelectMany(c => c)).ToArray());
            // For each digit n, counts the 0.1 s shows that printed "Countdown: n", since
            // splitting on that text gives one more piece than it has occurrences. With counts 10,
            // 10 and 10, 40 < 60 passes, but if 1 lasted twice as long, 80 < 60 would fail;
            // samples[1] >= 2 keeps an empty output from passing.
            int[] samples = new[] { 3, 2, 1 }.Select(n => output.Split("Countdown: " + n + "\n").Length - 1).ToArray();
            // 1 shows as long as each of 3 and 2, not twice as long
            Assert.True(samples[1] >= 2 && samples[2] * 4 < (samples[0] + samples[1]) * 3, string.Join(" ", samples));
        }

        [Fact]
        public void AFinishedCampaignShowsTheExpiredPageWithoutQuestions() {
            FakeServer server = FakeServer.Start();
            // the team hunt as an indoor quiz that ends between the code check and its team entering it
            server.State.Campaign(2).Type = "indoor";
            // The campaign still runs when the code is checked, but the 16 s and 6 s waits add up
            // to 22 s, which is past its end.
            server.State.Campaign(2).Finish = ServerState.Now().AddSeconds(20);
            string output = App.Run(server, App.NewData(), App.Login("student2", "pass2").Concat(new[] {
                "click CampaignUnit(Clone)#3", "click EnterCampaign", "type CampaignCode 2222", "click CommitCode", "wait 16",
                "click TeamEnterCampaign", "wait 6", "show" }).ToArray());
            // Only the text from the last scene header on is checked.
            string game = output.Substring(output.LastIndexOf("scene:"));
            Assert.Contains("FinishText: 活动已结束", game);
            Assert.DoesNotContain("QuestionText", game);
        }

        [Fact]
        public void TheTimesUpPageShowsWhenTheTimeLimitRunsOut() {
            FakeServer server = FakeServer.Start();
            server.State.Campaign(1).TimeLimit = 1;
            server.State.Unit(server.State.Campaign(1), 2).Started = ServerState.Now().AddSeconds(-40); // 20 s left
            // Started is set before the player launches, so the login and entry waits of 7 s each
            // use up 14 s of the time left, and the 12 s wait runs past it.
            string output = Play(server, "student2", "pass2", "show", "wait 12", "show");
            int question = output.IndexOf("QuestionText: Which are mammals?");
            // The question must have been shown before the time-up text appears.
            Assert.True(question > 0 && output.IndexOf("FinishText: 答题时间到") > question);
        }
    }
}
