// Stand-in for the main page's team and leaderboard pages (and the leaderboard that QA_Game's finish
// page holds): the objects, row prefabs and inspector wiring that the team and rank code uses.
using UnityEngine;
using UnityEngine.UI;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void MainTeams(Canvas canvas) {
            UITeamManager teams = Scene.Add<UITeamManager>("TeamSet", canvas);
            Listen(teams, teams.OnGameEvent);
            Button("TeamBack", teams, teams.quitTeamSet);

            UITeamSelectionManager select = Scene.Add<UITeamSelectionManager>("TeamSelectPage", teams);
            UITeamUnits teamRow = Scene.Prefab<UITeamUnits>("TeamUnit");
            teamRow.m_TeamName = Scene.Add<Text>("TeamName", teamRow);
            teamRow.m_JoinButton = Button("JoinTeam", teamRow, teamRow.onTeamSelect);
            List(select, teamRow, "暂无队伍");
            Button("CreateTeam", select, select.onCreateNewTeam);
            Button("RefreshTeams", select, select.refreshTeamList);
            UIJoinTeamWithCodeDialog dialog = Scene.Add<UIJoinTeamWithCodeDialog>("JoinTeamDialog", select);
            Transform page = Scene.Add<Transform>("JoinTeamPage", dialog);
            dialog.m_JoinTeamPage = page.gameObject;
            dialog.m_TeamName = Scene.Add<Text>("JoinTeamName", page);
            dialog.m_InputFieldTeamJoinCode = Scene.Add<InputField>("TeamJoinCode", page);
            Button("JoinTeamOk", page, dialog.CheckInputAndCloseDialog);
            select.m_JoinTeamDialog = dialog;
            teams.m_TeamSelectionMgr = select;
            teams.m_TeamSelectPage = select.gameObject;

            UITeamCreatManager create = Scene.Add<UITeamCreatManager>("TeamCreationPage", teams);
            create.m_TeamName = Scene.Add<InputField>("NewTeamName", create);
            create.m_MaxMember = Scene.Add<InputField>("MaxMember", create);
            create.m_TeamCode = Scene.Add<InputField>("NewTeamCode", create);
            Button("CreateTeamOk", create, create.onRequestCreateTeam);
            teams.m_TeamCreationMgr = create;
            teams.m_TeamCreationPage = create.gameObject;

            UITeamMemberManager members = Scene.Add<UITeamMemberManager>("TeamMemberPage", teams);
            UIMemberUnits memberRow = Scene.Prefab<UIMemberUnits>("MemberUnit");
            memberRow.m_MemeberName = Scene.Add<Text>("MemberName", memberRow);
            memberRow.m_RemoveButton = Button("RemoveMember", memberRow, memberRow.onRemoveMember);
            memberRow.m_ImgCaptain = Scene.Add<Image>("Captain", memberRow);
            memberRow.m_ImgCaptain.sprite = new Sprite { name = "captain" };
            Scene.Fill(memberRow, 0);
            List(members, memberRow, null);
            members.m_TxtTeamTitleName = Scene.Add<Text>("TeamTitle", members);
            members.m_BtnTeamOperation = Button("TeamOperation", members, members.onQuitTeam);
            members.m_QuitTeamText = Scene.Add<Text>("TeamOperationText", members.m_BtnTeamOperation);
            members.m_DissmissTeamString = "解散队伍";
            members.m_QuitTeamString = "退出队伍";
            members.m_BtnRefresh = Button("RefreshMembers", members, members.refreshTeamMemberList);
            members.m_BtnEnterCampaign = Button("TeamEnterCampaign", members, () => canvas.GetComponentInChildren<UICampaignEntrance>(true).enterCampaignScene());
            teams.m_TeamMemberManager = members;
            teams.m_TeamMemeberViewPage = members.gameObject;

            create.m_TeamManager = members.m_TeamManager = select.m_GlobalTeamMgr = teams;
            Scene.FillAll(teams);
            create.gameObject.SetActive(false);
            members.gameObject.SetActive(false);
            teams.gameObject.SetActive(false);
        }

        static void MainLeaderboard(Canvas canvas) {
            Leaderboard(canvas);
        }

        /// <summary>The leaderboard page (hidden until showRankList fills it) with its rank rows, the user's own row and the share clipper.</summary>
        internal static UILeaderboardManager Leaderboard(Component parent) {
            UILeaderboardManager board = Scene.Add<UILeaderboardManager>("Leaderboard", parent);
            List(board, RankRow(Scene.Prefab<UIRankUnit>("RankUnit")), "暂无排名");
            board.m_SelfData = RankRow(Scene.Add<UIRankUnit>("SelfRank", board));
            Camera camera = Scene.Add<Camera>("ClipCamera", board);
            UILeaderboardPhotoCliper cliper = Scene.Add<UILeaderboardPhotoCliper>("PhotoCliper", board);
            cliper.clipCamera = camera;
            // the markers span the list area of a 1080x1920 screen: 1000x1400
            cliper.tLT = Marker("ClipLT", cliper, 40, 1700);
            cliper.tRT = Marker("ClipRT", cliper, 1040, 1700);
            cliper.tLB = Marker("ClipLB", cliper, 40, 300);
            cliper.tRB = Marker("ClipRB", cliper, 1040, 300);
            Button("ShareLeaderboard", board, cliper.doTakePhoto);
            Button("ExitLeaderboard", board, board.exitRankList);
            Scene.FillAll(board);
            board.gameObject.SetActive(false);
            return board;
        }

        static Transform Marker(string name, Component parent, float x, float y) {
            Transform t = Scene.Add<Transform>(name, parent);
            t.position = new Vector3(x, y, 0);
            return t;
        }

        static UIRankUnit RankRow(UIRankUnit row) {
            row.m_RankText = Scene.Add<Text>("Rank", row);
            row.m_RankUnitName = Scene.Add<Text>("RankName", row);
            row.m_UsedTime = Scene.Add<Text>("UsedTime", row);
            row.m_CorrectCount = Scene.Add<Text>("Score", row);
            row.m_CupImage = Scene.Add<Image>("Cup", row);
            row.m_NotInTeamNotify = Label("NotInTeam", row, "未参加");
            row.m_NotInTeamNotify.enabled = false;
            // These cup sprites are created with new and carry only a name, while Unity's Sprite
            // has no public constructor and gets its sprites from Sprite.Create with a texture.
            row.m_GlodCup = new Sprite { name = "GoldCup" };
            row.m_SilverCup = new Sprite { name = "SilverCup" };
            row.m_BrozenCup = new Sprite { name = "BronzeCup" };
            return row;
        }

        /// <summary>A scroll list's row prefab and scroll area, with the events the inspector gives a scroll rect.</summary>
        static void List(UIAutoLayoutScorllList list, Component rowPrefab, string emptyText) {
            list.m_UiTeamUnitPrefab = rowPrefab.gameObject;
            SolvatiaScrollRect scroll = Scene.Add<SolvatiaScrollRect>("Scroll", list);
            scroll.proximateClick = new SolvatiaScrollRect.SolvatiaScrollEndDrag();
            scroll.scrollUpdateEvent = new SolvatiaScrollRect.SolvatiaScrollRectUpdateEvent();
            list.m_CustomScroll = scroll;
            list.m_UnitAnchor = Scene.Add<RectTransform>("Content", scroll);
            if (emptyText != null) {
                list.m_EmptyNotifyText = Scene.Add<Text>("EmptyNotify", list);
                list.m_EmptyNotifyText.text = emptyText;
                list.m_EmptyNotifyText.enabled = false;
            }
        }
    }
}
