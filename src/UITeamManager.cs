/*
 * Drives the campaign team panel: it chooses which of three pages is visible (team list, team
 * creation or member view) and turns team actions into confirm dialogs, network calls and local
 * data changes. Each join, create, dismiss, quit or kick request is held in a command field from
 * the moment it is asked until its dialog is cancelled or its network reply arrives, and a
 * non-null command blocks another request of its kind. Failures travel as game-event names, which
 * OnGameEvent maps to notifications. showTeamSet must run first because it sets m_TargetCampaign.
 * quitTeamSet clears that field, so a join or create reply that arrives afterwards only drops its
 * pending command.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI manager for team selection, creation and member management
/// </summary>
public class UITeamManager : MonoBehaviour 
{

	// private variable
	protected StickmenCampaign m_TargetCampaign;

	/// <summary>
	/// Records which page is on screen. quitTeamSet reads it to step back from Create instead of
	/// closing, and the refresh callbacks read it so they only redraw the page that is still
	/// showing. None is set only when the panel closes.
	/// </summary>
	private enum TeamViewState
	{
		None = 0,
		Selection,
		Create,
		MemberView
	} private TeamViewState m_TeamViewState;

	/// <summary>
	/// Set while a team-list fetch is in flight, so repeated refresh presses send a single request.
	/// onFetchingTeamListFinished clears it whatever the result.
	/// </summary>
	private bool m_IsFetchingTeamInfo;
	/// <summary>
	/// The same guard for the member-list fetch, cleared in onFetchingTeamMemberListFinished.
	/// </summary>
	private bool m_IsFetchTeamMemberInfo;

	// team selection page
	[Header("Team Selection Pages")]
	public UITeamSelectionManager m_TeamSelectionMgr;
	/// <summary>
	/// Each of the three page roots is shown by exactly one setTo...Page method, which also hides
	/// the other two.
	/// </summary>
	public GameObject m_TeamSelectPage;

	// team create page
	[Header("Team Creation Pages")]
	public UITeamCreatManager m_TeamCreationMgr;
	public GameObject m_TeamCreationPage;

	// team member view page
	[Header("Team Team Member Pages")]
	public UITeamMemberManager m_TeamMemberManager;
	public GameObject m_TeamMemeberViewPage;



	// interactive variables
	private class TeamMemberRemoveCommand
	{
		/// <summary>
		/// team is the team acted on. member stays null for a dismiss and is set for a quit or a
		/// kick.
		/// </summary>
		public CampaignTeam team;
		public UserDataInfo member;
	}

	/// <summary>
	/// Used only by the join path for teams without a code. Joins that need a code go straight to
	/// the network without it.
	/// </summary>
	private class TeamJoinCommand
	{
		public CampaignTeam team;
	}

	/// <summary>
	/// Keeps the form values until the reply arrives, because OnCreateNewTeamCallback builds the
	/// local team from them and the reply carries only a state and an ID.
	/// </summary>
	private class TeamCreationCommand
	{
		public string teamName;
		public int maxMember;
		public string code;
	}

	/// <summary>
	/// Shared by dismiss, self-quit and kick, so only one of those three can be pending at a time.
	/// </summary>
	private TeamMemberRemoveCommand mTeamMemberRemoveCommand;

	private TeamJoinCommand mJoinTeamCommand;

	private TeamCreationCommand mTeamCreationCommand;


	// public methods
	public void showTeamSet(StickmenCampaign cpn)
	{
		gameObject.SetActive(true);
		m_TargetCampaign = cpn;

		// The logged-in user's ID is looked for among the keys of each team's memberIDCollection.
		// The break leaves only that team's inner loop, so scanning goes on, and a later team that
		// also holds the ID would replace the earlier one.
		int selfID = StickmenNetwork.Instance.loginResult.userId;
		bool directEnterMemberPage = false;
		CampaignTeam jointedTeam = null;
		foreach (CampaignPaticipantUnit participant in m_TargetCampaign.paticipantsList)
		{
			CampaignTeam t = participant as CampaignTeam;
			foreach (KeyValuePair<int, int> pair in t.memberIDCollection)
			{
				if (pair.Key == selfID)
				{
					jointedTeam = t;
					directEnterMemberPage = true;
					break;
				}
			}
		}


		// initial value for team selection manager
		m_TeamSelectionMgr.ResetState();

		// In a preset-team campaign the member page opens even when no team holds the user.
		// jointedTeam is then null, and setTeamMemberContent shows the no-team notice and disables
		// its buttons.
		if (m_TargetCampaign.teamType == StickmenCampaign.CampaignTeamType.PresetTeam)
		{
			directEnterMemberPage = true;
		}

		// The member page opened here uses the team data already held locally, with no fetch. Only
		// the list path asks the server.
		if (directEnterMemberPage)
		{
			// switch into team member management page
			setToMemberViewPage(jointedTeam);
		}
		else
		{
			// switch into team selection page
			setToTeamSelectionPage();
			// The list is first drawn from local data. onFetchingTeamListFinished redraws it if
			// the fetch succeeds while the list is still on screen.
			requestRefreshTeamList();
		}		
	}
	/// <summary>
	/// Works as a back step. From the creation page it returns to the team list and keeps the panel
	/// open. From any other page it resets both list managers, drops the campaign and hides the
	/// panel.
	/// </summary>
	public void quitTeamSet()
	{
		if (m_TeamViewState == TeamViewState.Create)
		{
			setToTeamSelectionPage();
		}
		else
		{
			m_TeamViewState = TeamViewState.None;
			// clear current member ids data in team selection manager
			m_TeamSelectionMgr.ResetState();
			m_TeamMemberManager.ResetState();

			// The join and create callbacks test this null to recognise a reply that reaches a
			// closed panel. In that case the dismiss and remove callbacks log a warning instead of
			// editing the local lists.
			m_TargetCampaign = null;
			gameObject.SetActive(false);
		}
	}



	// manipulate different ui pages
	private void setToTeamSelectionPage()
	{
		m_TeamViewState = TeamViewState.Selection;
		m_TeamSelectPage.SetActive(true);
		// The list is rebuilt from the campaign's current participants each time, so local
		// removals such as a dismissed team disappear without a fetch.
		m_TeamSelectionMgr.setTeamSelectionContent(m_TargetCampaign);
		m_TeamMemeberViewPage.SetActive(false);
		m_TeamCreationPage.SetActive(false);
	}

	/// <summary>
	/// Public because UITeamSelectionManager.onCreateNewTeam calls it. The creation form's
	/// clearContent runs before the page is shown.
	/// </summary>
	public void setToTeamCreatePage()
	{
		m_TeamViewState = TeamViewState.Create;
		m_TeamSelectPage.SetActive(false);
		m_TeamMemeberViewPage.SetActive(false);
		m_TeamCreationMgr.clearContent();
		m_TeamCreationPage.SetActive(true);
	}

	private void setToMemberViewPage(CampaignTeam jointedTeam)
	{
		m_TeamViewState = TeamViewState.MemberView;
		m_TeamMemeberViewPage.SetActive(true);
		// jointedTeam may be null here. setTeamMemberContent handles that case itself.
		m_TeamMemberManager.setTeamMemberContent(m_TargetCampaign, jointedTeam);
		m_TeamSelectPage.SetActive(false);
		m_TeamCreationPage.SetActive(false);
	}



	// fetching team information
	public void OnGameEvent(string gameEvent)
	{
		// The cases match the event names that this class, UITeamMemberManager and
		// UITeamSelectionManager pass to SendGameEvent. A name with no case shows nothing.
		switch (gameEvent)
		{
			// one more step should be excuted after join a team successfully
			case "EnsureJoinTeam":
				// The dialog's actions pair with its buttons in order. OK sends the join, and
				// Cancel clears the pending command so that a later join is not blocked.
				DoozyUI.UIManager.ShowNotification("ConfirmCancelNotification", -1f, false,
					"确认加入队伍？",
					new string[] { "OkButton", "CancelButton" },
					new string[] { "确定", "取消" },
					new UnityEngine.Events.UnityAction[] { OnEnsureToJoinTeamWithoutCode, ClearJoinTeamCommand }); 
				break;
			// join a team without code but current data expect a code
			case "NeedTeamCode":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "请输入队伍暗号");
				break;

			case "RequestJoinTeamCode":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "请输入队伍暗号");
				break;

			// failed to create a team because of missing team name
			case "TeamCreateError_NoName":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "请输入队伍名称");
				break;
			case "TeamCreateError_NoMemberLimit":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "请设置队伍人数上限");
				break;
			case "TeamCreateError_ErrorMemberLimitFormat":
			// Both member-limit errors share one message.
			case "TeamCreateError_ErrorMemberLimitNumber":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "无效读取队伍人数上限设置");
				break;
			case "TeamCreateError_ErrorCodeFormat":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "队伍暗号必须为6位");
				break;

			//  failed to create a team because of team operation failed
			case "CreateTeamError_MaxTeam":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "队伍数量已达上限");
				break;
			case "CreateTeamError_ModeNotSupport":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "当前模式不支持编队");
				break;
			case "CreateTeamError_Closed":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "编队模式已关闭");
				break;
			case "CreateTeamError_MultiTeam":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "无法加入多个编队");
				break;
			case "CreateTeamError":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "创建队伍失败");
				break;
				
			// failed to join team because of team operation failed
			case "JoinError_TeamMemberMax":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "该队伍已达人数上限");
				break;
			case "JoinTeamError_ServerError":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "服务器已关闭组队"); 
				break;
			case "JoinTeamError_Closed":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "组队已关闭"); 
				break;
			case "JoinTeamError_PwdError":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "口令错误");
				break;
			case "JoinTeamError_Dismissed":
			// A dismissed team shows the same notice whether a join reply or a member-list refresh
			// reports it.
			case "UpdateTeamError_Dismissed":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "已退出队伍");
				break;

			case "RemoveMemberError":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "移除队员错误");
				break;
			
			case "DismissTeamError":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "解散队伍错误");
				break;

			// when current member views joined team
			case "TeamMemberViewError_NoTeamFound":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "未找到玩家所属队伍");
				break;
			case "TeamMemberViewError_Kicked":
				DoozyUI.UIManager.ShowNotification("StickmenNotification", 5f, false, string.Empty, "已被移除出队伍");
				break;
		}
	}


	// joining team operation
	public void requestToJoinTeamWithoutCode(CampaignTeam targetTeam)
	{
		// A pending no-code join blocks this call until its dialog is cancelled or its reply
		// clears the command.
		if (mJoinTeamCommand != null)
		{
			Debug.LogWarning("Join Team Command not processed, a team waiting for create:" + mJoinTeamCommand.team.friendlyName);
			return;
		}

		// A team that needs a code is ignored here. Those joins go through requestJoinTeam
		// instead.
		if (!targetTeam.hasCodeForJoin)
		{
			mJoinTeamCommand = new TeamJoinCommand();
			mJoinTeamCommand.team = targetTeam;
			// The confirm dialog is raised by OnGameEvent when it handles this event, not by this
			// method.
			DoozyUI.UIManager.SendGameEvent("EnsureJoinTeam");
		}
	}
	private void OnEnsureToJoinTeamWithoutCode()
	{
		// Runs from the confirm dialog's OK button. It sends a null code and depends on the
		// command that requestToJoinTeamWithoutCode stored.
		StickmenNetwork.Instance.OnJoinCampaignTeam(m_TargetCampaign, mJoinTeamCommand.team, null, OnJoinTeamCallback);
	}
	private void ClearJoinTeamCommand()
	{
		mJoinTeamCommand = null;
	}


	/// <summary>
	/// Joins with a code skip both the confirm dialog and the pending-command guard. They share
	/// OnJoinTeamCallback, which clears mJoinTeamCommand on every path.
	/// </summary>
	public void requestJoinTeam(CampaignTeam targetTeam, string teamCode)
	{
		StickmenNetwork.Instance.OnJoinCampaignTeam(m_TargetCampaign, targetTeam, teamCode, OnJoinTeamCallback);
	}
	private void OnJoinTeamCallback(CampaignTeam targetTeam, CampaignTeam.JoinState joinResult)
	{
		// A reply that arrives after quitTeamSet only clears the pending command and leaves the
		// local team data unchanged.
		if (m_TargetCampaign == null)
		{
			ClearJoinTeamCommand();
			return;
		}

		// TeamDismissed is handled as a completed reply: the stale team is removed from the local
		// campaign and the list is redrawn without it.
		if (joinResult == CampaignTeam.JoinState.Succeed || joinResult == CampaignTeam.JoinState.TeamDismissed)
		{
			if (joinResult == CampaignTeam.JoinState.TeamDismissed)
			{
				DoozyUI.UIManager.SendGameEvent("JoinTeamError_Dismissed");

				m_TargetCampaign.removeTeam(targetTeam);
				setToTeamSelectionPage();
			}
			else
			{
				// The user is added to the local team at once, so the member page lists them
				// without a fetch.
				targetTeam.addMemeber(StickmenNetwork.Instance.userDataManager.loginedUser);

				// Achievement progress and the key-value submit run only when an
				// AchievementManager exists. Leaving a team later counts the same achievement down
				// by one.
				if (AchievementManager.Instance != null)
				{
					AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_TEAM, 1, (define) => {
						AchievementManager.OnAchievementEvent(define);
					});
					
					StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
				}

				// switch into team member management page
				setToMemberViewPage(targetTeam);
			}			
		}
		else
		{
			// Every state not listed here, apart from Succeed and TeamDismissed, falls to the
			// default and shows the server-closed notice.
			switch (joinResult)
			{
				case CampaignTeam.JoinState.PasswordError:
					DoozyUI.UIManager.SendGameEvent("JoinTeamError_PwdError"); 
					break;
				case CampaignTeam.JoinState.MaxMember:
					DoozyUI.UIManager.SendGameEvent("JoinError_TeamMemberMax");
					break;
				case CampaignTeam.JoinState.ModeNotAllow:
					DoozyUI.UIManager.SendGameEvent("JoinTeamError_Closed");
					break;
				default:
					DoozyUI.UIManager.SendGameEvent("JoinTeamError_ServerError"); 
					break;
			}
				

			
		}

		// Cleared on every path, so the next join can be requested.
		ClearJoinTeamCommand();
	}



	// create team operation
	public void onRequestCreateTeam(string newTeamName, int targetMaxMember, string targetTeamCode)
	{
		// A create request waiting on its dialog or its reply blocks a second one. The new values
		// are logged and discarded.
		if (mTeamCreationCommand != null)
		{
			Debug.LogWarning("New Create Team Command not processed, a team waiting for create:" + mTeamCreationCommand.teamName);
			return;
		}


		// The form values are kept so that the reply, which carries only a state and a team ID,
		// can be turned into a local team.
		mTeamCreationCommand = new TeamCreationCommand();
		mTeamCreationCommand.teamName = newTeamName;
		mTeamCreationCommand.maxMember = targetMaxMember;
		mTeamCreationCommand.code = targetTeamCode;


		string dialogString = string.Format("确认创建队伍{0}？", newTeamName);
		// give a dialog to ensure create a new team
		DoozyUI.UIManager.ShowNotification("ConfirmCancelNotification", -1f, false,
			dialogString,
			new string[] { "OkButton", "CancelButton" },
			new string[] { "确定", "取消" },
			new UnityEngine.Events.UnityAction[] { onEnsureCreateNewTeam, clearCreateTeamCommand });
	}
	private void onEnsureCreateNewTeam()
	{
		// Does nothing if the command was cleared before OK was pressed.
		if (mTeamCreationCommand == null) return;

		StickmenNetwork.Instance.OnCreateCampaignTeam(m_TargetCampaign, mTeamCreationCommand.teamName, mTeamCreationCommand.maxMember, mTeamCreationCommand.code, OnCreateNewTeamCallback);
	}
	private void OnCreateNewTeamCallback(CampaignTeam.CreateState createResult, int teamID)
	{
		// A reply to a panel closed meanwhile only clears the pending command; the team list is
		// fetched again when the panel opens.
		if (m_TargetCampaign == null)
		{
			mTeamCreationCommand = null;
			return;
		}

		// On success the team is added from the kept form values. A non-empty code marks it as
		// needing a code: "123456" gives true and "" gives false. The logged-in user's uid is
		// passed as the last argument.
		if (createResult == CampaignTeam.CreateState.Succeed)
		{ 
			// refresh current campaign's team lists
			CampaignTeam createdTeam = m_TargetCampaign.addNewTeam(
				m_TargetCampaign.campaignUID, teamID, mTeamCreationCommand.teamName, mTeamCreationCommand.maxMember, 
				mTeamCreationCommand.code.Length > 0, StickmenNetwork.Instance.userDataManager.loginedUser.uid);

			// The new team's transient data is set up from the user data manager, then the
			// campaign data is saved with the team in it before the page switches.
			createdTeam.initalizeTransientData(StickmenNetwork.Instance.userDataManager);

			StickmenNetwork.Instance.campaignData.saveCampaignData();

			// switch into team member management page
			setToMemberViewPage(createdTeam);
		}
		else
		{
			// Each listed creation failure maps to its own event, and any other state gets the
			// general create-failed event.
			switch (createResult)
			{
				case CampaignTeam.CreateState.MaxTeams:
					DoozyUI.UIManager.SendGameEvent("CreateTeamError_MaxTeam");
					break;
				case CampaignTeam.CreateState.ModeNotSupport:
					DoozyUI.UIManager.SendGameEvent("CreateTeamError_ModeNotSupport");
					break;
				case CampaignTeam.CreateState.CreateModeClosed:
					DoozyUI.UIManager.SendGameEvent("CreateTeamError_Closed");
					break;
				case CampaignTeam.CreateState.MultiTeamError:
					DoozyUI.UIManager.SendGameEvent("CreateTeamError_MultiTeam");
					break;
				default:
					DoozyUI.UIManager.SendGameEvent("CreateTeamError");
					break;
			}
		}

		// Cleared on every reply path, so the creation form can be submitted again.
		mTeamCreationCommand = null;
	}
	/// <summary>
	/// The Cancel action of the create dialog.
	/// </summary>
	private void clearCreateTeamCommand()
	{
		mTeamCreationCommand = null;
	}




	// member removing operation
	public void onRequestDismissTeam(CampaignTeam targetTeam)
	{
		// Because the dismiss shares the remove command with quit and kick, any pending one of
		// those three blocks it.
		if (mTeamMemberRemoveCommand != null)
		{
			Debug.LogWarning("Has Quit Team Command not processed:" + mTeamMemberRemoveCommand.team.friendlyName);
			return;
		}



		// member stays null, because onDismissTeamCallback reads only team.
		mTeamMemberRemoveCommand = new TeamMemberRemoveCommand();
		mTeamMemberRemoveCommand.team = targetTeam;


		string dialogString = string.Format("确认解散队伍{0}？", targetTeam.friendlyName);
		// give a dialog to ensure dismiss the team
		DoozyUI.UIManager.ShowNotification("ConfirmCancelNotification", -1f, false,
			dialogString,
			new string[] { "OkButton", "CancelButton" },
			new string[] { "确定", "取消" },
			new UnityEngine.Events.UnityAction[] { onEnsureDismissTeam, clearQuitTeamCommand });
	}
	private void onEnsureDismissTeam()
	{
		if (mTeamMemberRemoveCommand != null)
		{
			// Dismissing sends the same quit request a member sends to leave, keyed by the team's
			// participantUID. Only the reply handler differs.
			StickmenNetwork.Instance.OnQuitCampaignTeam(m_TargetCampaign, mTeamMemberRemoveCommand.team.participantUID,
				onDismissTeamCallback);
		}
	}
	private void onDismissTeamCallback(CampaignTeam.QuitState state)
	{
		if (state == CampaignTeam.QuitState.Succeed)
		{
			// The pending team must belong to the campaign on screen, and the panel must be open.
			// Otherwise the reply is logged and the local lists are left as they are.
			if (m_TargetCampaign != null && m_TargetCampaign.campaignUID == mTeamMemberRemoveCommand.team.campaignUID)
			{ 
				// The team is removed from the local campaign first, so the redrawn list no longer
				// shows it.
				m_TargetCampaign.removeTeam(mTeamMemberRemoveCommand.team);

				setToTeamSelectionPage();
			}
			else
			{
				Debug.LogWarning("Request quit team failed. Not the correct campaign.");
			}
		}
		else
		{
			DoozyUI.UIManager.SendGameEvent("DismissTeamError");
		}

		// Cleared after every reply, so another dismiss, quit or kick can be asked.
		mTeamMemberRemoveCommand = null;
	}


	// removed un-request member from team
	public void onRequestQuitTeam(CampaignTeam targetTeam, UserDataInfo targetMember, bool positvieRequest = false)
	{
		// Shares its guard with onRequestDismissTeam, because both use mTeamMemberRemoveCommand.
		if (mTeamMemberRemoveCommand != null)
		{
			Debug.LogWarning("Has Quit Team Command hot processed:" + mTeamMemberRemoveCommand.team.friendlyName);
			return;
		}

		mTeamMemberRemoveCommand = new TeamMemberRemoveCommand();
		mTeamMemberRemoveCommand.team = targetTeam;
		mTeamMemberRemoveCommand.member = targetMember;

		string dialogString = "";
		// positvieRequest is true when the user leaves on their own (from
		// UITeamMemberManager.onQuitTeam) and false when a member unit is clicked. It chooses
		// between a dialog that names the team and one that names the member.
		if (positvieRequest)
			dialogString = string.Format("确定退出队伍{0}？", targetTeam.friendlyName);
		else
			dialogString = string.Format("确认将{0}移出队伍？", targetMember.friendlyName);

		// give a dialog to ensure remove the member from team
		DoozyUI.UIManager.ShowNotification("ConfirmCancelNotification", -1f, false,
			dialogString,
			new string[] { "OkButton", "CancelButton" },
			new string[] { "确定", "取消" },
			new UnityEngine.Events.UnityAction[] { onEnsureRemoveUserFromTeam, clearQuitTeamCommand });
	}
	private void onEnsureRemoveUserFromTeam()
	{
		if (mTeamMemberRemoveCommand != null)
		{
			// The target decides which request is sent. Removing oneself is a quit by the team's
			// participantUID, and removing anyone else is a kick. Both replies arrive in
			// onRemoveTeamMemberCallback.
			if (StickmenNetwork.Instance.userDataManager.loginedUser.uid == mTeamMemberRemoveCommand.member.uid)
			{
				StickmenNetwork.Instance.OnQuitCampaignTeam(
					m_TargetCampaign,
					mTeamMemberRemoveCommand.team.participantUID,
					onRemoveTeamMemberCallback);
			}
			else
			{
				StickmenNetwork.Instance.OnKickTeamMember(mTeamMemberRemoveCommand.team,
					mTeamMemberRemoveCommand.member,
					onRemoveTeamMemberCallback);
			}
		}
	}
	private void onRemoveTeamMemberCallback(CampaignTeam.QuitState state)
	{
		if (state == CampaignTeam.QuitState.Succeed)
		{
			if (m_TargetCampaign != null && m_TargetCampaign.campaignUID == mTeamMemberRemoveCommand.team.campaignUID)
			{
				// The member is removed locally first, so either redraw below shows the team
				// without them.
				mTeamMemberRemoveCommand.team.removeMember(mTeamMemberRemoveCommand.member);

				// When the removed member is the logged-in user, the panel returns to the team
				// list and the team achievement is counted down by one, matching the one added on
				// joining.
				if (mTeamMemberRemoveCommand.member.uid == StickmenNetwork.Instance.loginResult.userId)
				{
					setToTeamSelectionPage();

					if (AchievementManager.Instance != null)
					{
						AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_TEAM, -1, AchievementManager.OnAchievementEvent);
						StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
					}
				}
				else
				{
					// For a kicked member, the same team is redrawn from local data without a
					// fetch.
					m_TeamMemberManager.setTeamMemberContent(m_TargetCampaign, mTeamMemberRemoveCommand.team);
				}
			}
			else
			{
				Debug.LogWarning("Request quit team failed. Not the correct campaign.");
			}
		}
		else
		{ 
			DoozyUI.UIManager.SendGameEvent("RemoveMemberError");
		}

		// Cleared on every reply path, together with the Cancel action below.
		mTeamMemberRemoveCommand = null;
	}

	/// <summary>
	/// The Cancel action for both the dismiss dialog and the quit or kick dialog.
	/// </summary>
	private void clearQuitTeamCommand()
	{
		mTeamMemberRemoveCommand = null;
	}


	// refresh team list from sever
	public void requestRefreshTeamList()
	{
		// A refresh press during a fetch is ignored instead of queued.
		if (m_IsFetchingTeamInfo)
		{
			return;
		}

		m_IsFetchingTeamInfo = true;

		// Only the campaign's participant IDs are requested here. The redraw happens in the
		// callback.
		StickmenNetwork.Instance.UpdateCampaignPaticipantsID(m_TargetCampaign, onFetchingTeamListFinished);
	}
	private void onFetchingTeamListFinished(StickmenNetwork.RequestResult result)
	{
		if (result == StickmenNetwork.RequestResult.Succeed)
		{
			// Redraws only if the list is still on screen, because the user may have changed pages
			// while the request was pending.
			if (m_TeamViewState == TeamViewState.Selection)
			{
				m_TeamSelectionMgr.setTeamSelectionContent(m_TargetCampaign);
			}
		}
		else
		{
			DoozyUI.UIManager.SendGameEvent("NetworkGetDataError");
		}

		// Cleared after any result, so a failed fetch can be retried.
		m_IsFetchingTeamInfo = false;
	}


	// refresh team member list fromm sever
	public void requestRefreshMemberList(CampaignTeam targetTeam)
	{
		// A press during a member fetch is ignored instead of queued.
		if (m_IsFetchTeamMemberInfo)
		{
			return;
		}

		m_IsFetchTeamMemberInfo = true;

		StickmenNetwork.Instance.OnUpdateCampaignTeamInfo(m_TargetCampaign, targetTeam, onFetchingTeamMemberListFinished);
	}
	private void onFetchingTeamMemberListFinished(StickmenNetwork.RequestResult result, CampaignTeam targetTeam)
	{
		if (result == StickmenNetwork.RequestResult.Succeed)
		{
			// A completed reply with no team means the team no longer exists, so the member view
			// drops back to the team list.
			if (targetTeam == null && m_TeamViewState == TeamViewState.MemberView)
			{ 
				setToTeamSelectionPage();
				DoozyUI.UIManager.SendGameEvent("UpdateTeamError_Dismissed");
			}
			else
			{
				// A team returned while the member view is not showing is ignored.
				if (m_TeamViewState == TeamViewState.MemberView)
				{
					m_TeamMemberManager.setTeamMemberContent(m_TargetCampaign, targetTeam);
				}
			}
		}

		// A failed fetch shows nothing here. Clearing the flag lets the refresh button send a new
		// request.
		m_IsFetchTeamMemberInfo = false;
	}
}
