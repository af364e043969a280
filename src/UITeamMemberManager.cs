/*
 * Shows the members of one team as a scroll list and routes member actions to UITeamManager.
 * setTeamMemberContent finds the logged-in user in the team, labels the leave button as dismiss
 * for the captain or quit for everyone else, and marks which member units may be removed. It also
 * disables team operation and refresh where the campaign forbids changes. Clicking a member unit
 * asks to remove that member, and the leave button asks to dismiss the team or quit it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITeamMemberManager : UIAutoLayoutScorllList
{

	[Space(5f)]
	[Header("Parent Manager")]
	public UITeamManager m_TeamManager;



	[Space(5f)]
	[Header("UI Sets")]
	public Button m_BtnTeamOperation;
	public Button m_BtnRefresh;
	public Button m_BtnEnterCampaign;
	public Text m_TxtTeamTitleName;
	public string m_DissmissTeamString;
	public string m_QuitTeamString;
	public Text m_QuitTeamText;

	/// <summary>
	/// True when the logged-in user's ID equals the team's main_member_id. It selects dismiss over
	/// quit and lets members be removed.
	/// </summary>
	private bool m_IsCaptain;
	private CampaignTeam m_TargetTeam;
	private UserDataInfo m_SelfMember;

	// interactive event
	protected override void onScrollViewUnitSelected(UIInScrollListUnit unit)
	{
		UIMemberUnits uimemberUnit = unit as UIMemberUnits;
		if (uimemberUnit != null)
		{
			m_TeamManager.onRequestQuitTeam(m_TargetTeam, uimemberUnit.m_Member);
		}
		else
		{
			Debug.Log("Scroll View Unit Click Error, cannot convert type :" + unit.name);
		}
	}

	public void setTeamMemberContent(StickmenCampaign cpn, CampaignTeam ownerTeam)
	{
		
		// A null team blanks the title and disables all three buttons. m_TargetTeam keeps its
		// earlier value.
		if (ownerTeam == null)
		{
			m_TxtTeamTitleName.text = string.Empty;

			m_BtnTeamOperation.interactable = false;
			m_BtnRefresh.interactable = false;
			m_BtnEnterCampaign.interactable = false;

			DoozyUI.UIManager.SendGameEvent("TeamMemberViewError_NoTeamFound");
			
			return;
		}

		m_BtnTeamOperation.interactable = true;
		m_BtnRefresh.interactable = true;
		m_BtnEnterCampaign.interactable = true;

		m_TargetTeam = ownerTeam;

		int selfUID = StickmenNetwork.Instance.loginResult.userId;

		m_IsCaptain = ownerTeam.main_member_id == selfUID;

		m_SelfMember = null;
		foreach (UserDataInfo member in ownerTeam.memberList)
		{
			if (member.uid == selfUID)
			{
				m_SelfMember = member;
				break;
			}
		}
		// The user is missing from the team's member list, so they have been removed. In a
		// free-team campaign showTeamSet runs again to rescan the campaign; otherwise the page is
		// left as it was.
		if (m_SelfMember == null)
		{
			DoozyUI.UIManager.SendGameEvent("TeamMemberViewError_Kicked");

			// if kicked from free team, make it back
			if(cpn.teamType == StickmenCampaign.CampaignTeamType.FreeTeam)
			{
				m_TeamManager.showTeamSet(cpn);
			}
			
			return;
		}

		if (m_IsCaptain)
		{
			m_QuitTeamText.text = m_DissmissTeamString;
		}
		else
		{
			m_QuitTeamText.text = m_QuitTeamString;
		}

		m_TxtTeamTitleName.text = ownerTeam.friendlyName;

		List<UIInScrollListUnitDataInterface> teamMemberTmp = new List<UIInScrollListUnitDataInterface>();
		foreach (UserDataInfo member in ownerTeam.memberList)
		{
			teamMemberTmp.Add(member);
		}
		setContentList(teamMemberTmp);

		updateUnitProperty(cpn);

		// The buttons were enabled above and are disabled again here. In a preset-team or running
		// campaign, team operation and refresh are turned off while enter-campaign stays usable.
		if (cpn.teamType == StickmenCampaign.CampaignTeamType.PresetTeam ||
			cpn.campaignState == StickmenCampaign.CampaignState.Running)
		{
			m_BtnTeamOperation.interactable = false;
			m_BtnRefresh.interactable = false;
		}
	}

	private void updateUnitProperty(StickmenCampaign cpn)
	{
		foreach (UIInScrollListUnit unit in units)
		{
			UIMemberUnits uimemberUnit = unit as UIMemberUnits;
			if (uimemberUnit != null)
			{
				// Only a captain in a free-team campaign that is not running gets members who can be
				// removed.
				bool dissmissible = cpn.teamType == StickmenCampaign.CampaignTeamType.FreeTeam &&
					cpn.campaignState != StickmenCampaign.CampaignState.Running;
				uimemberUnit.updateUnitProperty(m_IsCaptain && dissmissible, m_TargetTeam.userInfo.uid);
				
			}
		}
	}


	public void refreshTeamMemberList()
	{
		m_TeamManager.requestRefreshMemberList(m_TargetTeam);
	}


	public void onQuitTeam()
	{
		if (m_IsCaptain)
		{
			m_TeamManager.onRequestDismissTeam(m_TargetTeam);
		}
		else
		{ 
			m_TeamManager.onRequestQuitTeam(m_TargetTeam, StickmenNetwork.Instance.userDataManager.loginedUser, true);
		}
	}



	public void ResetState()
	{
		ClearAll();
	}
}
