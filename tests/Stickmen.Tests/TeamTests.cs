/*
 * Covers the free-team campaign's team pages, with each test logging in and entering the campaign
 * by code before its own commands. One test has a team created by one user and joined with its
 * password by another, then checks the member list and the server record. One checks that a
 * running campaign disables the captain's team operation and shows no remove controls. One checks
 * the create form's validation messages.
 */
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class TeamTests {
        /// <summary>Logs in, opens the free-team campaign's detail and enters it with its code: the team pages open.</summary>
        static string Run(FakeServer server, string user, string password, params string[] commands) {
            string[] enter = { "click CampaignUnit(Clone)#2", "click EnterCampaign", "type CampaignCode 2222", "click CommitCode", "wait 4" };
            // Each call gets a new data folder from App.NewData, so two runs in one test share
            // only the FakeServer state.
            return App.Run(server, App.NewData(), App.Login(user, password).Concat(enter).Concat(commands).ToArray());
        }

        [Fact]
        public void CreatedTeamIsJoinedWithItsPasswordAndListsBothMembers() {
            FakeServer server = FakeServer.Start();
            // Dropping participant 100 leaves student2 free to join the new team.
            server.State.Participants.RemoveAll(p => p.Id == 100); // Bob is in no team
            // student1 creates Tigers with a limit of 3 and password secret1, then confirms with
            // OkButton.
            Run(server, "student1", "pass1", "click CreateTeam", "type NewTeamName Tigers", "type MaxMember 3", "type NewTeamCode secret1",
                "click CreateTeamOk", "press OkButton", "wait 2");
            // The first "show" lists Tigers with one member; student2 then joins it with its
            // password, and the last dump is the team page.
            string output = Run(server, "student2", "pass2", "show", "click JoinTeam#2", "type TeamJoinCode secret1", "click JoinTeamOk", "wait 2", "show");
            Assert.Contains("TeamName: Tigers(1/3)", output);
            string members = output.Substring(output.LastIndexOf("scene:"));
            Assert.Contains("TeamTitle: Tigers", members);
            // The creator is listed first with the captain image; the newline and indent come from
            // the dump layout.
            Assert.Contains("MemberName: Alice\n  Captain <image captain", members);
            Assert.Contains("MemberName: Bob", members);
            Assert.Contains("TeamOperationText: 退出队伍", members);
            // Member ids are stored in join order: creator first, then the joiner.
            Assert.Equal(new[] { 1, 2 }, server.State.Participants.Single(p => p.Name == "Tigers").Members);
        }

        [Fact]
        public void ARunningCampaignLocksTheCaptainsDismissAndRemove() {
            FakeServer server = FakeServer.Start();
            // student2 is the captain of the Red Team in the running team hunt, with Alice in it
            server.State.Team(100).Members.Add(1);
            string output = Run(server, "student2", "pass2", "show", "click TeamOperation", "wait 1");
            Assert.Contains("MemberName: Alice", output);
            // With the campaign running, no remove control is rendered and the operation button is
            // disabled. The click fails, no leave request is sent, and the team survives.
            Assert.DoesNotContain("RemoveMember", output);
            Assert.Contains("TeamOperation <button> (not interactable)", output);
            Assert.Contains("command failed: TeamOperation is not interactable", output);
            Assert.DoesNotContain("/leave", output);
            Assert.NotNull(server.State.Team(100));
        }

        [Fact]
        public void CreateFormRefusesNoNameZeroLimitAndShortPassword() {
            FakeServer server = FakeServer.Start();
            // Three submits test the checks one at a time: an empty name, then a member limit of
            // 0, then a 3-character password. Each submit shows its own message.
            string output = Run(server, "student1", "pass1", "click CreateTeam", "click CreateTeamOk", "type NewTeamName Tigers", "type MaxMember 0",
                "click CreateTeamOk", "type MaxMember 3", "type NewTeamCode abc", "click CreateTeamOk");
            Assert.Contains("notification StickmenNotification: 请输入队伍名称", output);
            Assert.Contains("notification StickmenNotification: 无效读取队伍人数上限设置", output);
            Assert.Contains("notification StickmenNotification: 队伍暗号必须为6位", output);
            // The confirmation text never appears, and no Tigers team exists on the server, so
            // none of the three submits got past validation.
            Assert.DoesNotContain("确认创建队伍", output);
            Assert.DoesNotContain(server.State.Participants, p => p.Name == "Tigers");
        }
    }
}
