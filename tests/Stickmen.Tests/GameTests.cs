using System;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class GameTests {
        /// <summary>Logs in, enters the indoor quiz (campaign 1) with its code and runs the commands in QA_Game.</summary>
        static string Play(FakeServer server, string user, string password, params string[] commands) {
            return App.Run(server, App.NewData(), App.Login(user, password).Concat(new[] {
                "click CampaignUnit(Clone)", "click EnterCampaign", "type CampaignCode 1111", "click CommitCode", "wait 7" }).Concat(commands).ToArray());
        }

        [Fact]
        public void ARightAnswerShowsTheMarkAndTheServersScore() {
            FakeServer server = FakeServer.Start();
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
            int statue = output.IndexOf("Vuforia: scan q_statue");
            Assert.True(statue > 0);
            Assert.Contains("ScanHint", output.Substring(0, statue));
            Assert.DoesNotContain("FinishText", output.Substring(0, statue));
            Assert.Contains("FinishText: 恭喜完成全部题目", output.Substring(statue));
            Assert.Contains("Score: 40", output);
            Assert.Equal(40, server.State.Unit(server.State.Campaign(1), 2).Score);
        }

        [Fact]
        public void TheTimesUpPageShowsWhenTheTimeLimitRunsOut() {
            FakeServer server = FakeServer.Start();
            server.State.Campaign(1).TimeLimit = 1;
            server.State.Unit(server.State.Campaign(1), 2).Started = ServerState.Now().AddSeconds(-40); // 20 s left
            string output = Play(server, "student2", "pass2", "show", "wait 12", "show");
            int question = output.IndexOf("QuestionText: Which are mammals?");
            Assert.True(question > 0 && output.IndexOf("FinishText: 答题时间到") > question);
        }
    }
}
