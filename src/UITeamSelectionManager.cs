/*
 * Lists every participant of a campaign as a team unit and turns a click on a team into a join
 * request. A team that needs a code opens the code dialog, which calls RequestToJoinTeamWithCode
 * with the entered code; any other team calls it at once with an empty code. m_TargetTeam carries
 * the clicked team across the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITeamSelectionManager : UIAutoLayoutScorllList
{
	// private variables
	private CampaignTeam m_TargetTeam;



	[Header("Join Team Setter")]
	public UITeamManager m_GlobalTeamMgr;
	public UIJoinTeamWithCodeDialog m_JoinTeamDialog;





	public void setTeamSelectionContent(StickmenCampaign targetCpn)
	{
		List<UIInScrollListUnitDataInterface> teamList = new List<UIInScrollListUnitDataInterface>();
		foreach (CampaignPaticipantUnit participant in targetCpn.paticipantsList)
		{
			teamList.Add(participant);
		}
		setContentList(teamList);
	}


	// interactive event
	protected override void onScrollViewUnitSelected(UIInScrollListUnit unit)
	{
		UITeamUnits uiteamUnit = unit as UITeamUnits;
		if (uiteamUnit != null)
		{
			m_TargetTeam = uiteamUnit.m_Team;
			if (m_TargetTeam.hasCodeForJoin)
			{
				m_JoinTeamDialog.OpenJoinDialog(m_TargetTeam.friendlyName, this.RequestToJoinTeamWithCode);
			}
			else
			{
				// The empty code is never sent, because the no-code branch below passes only the
				// team.
				RequestToJoinTeamWithCode(string.Empty);
			}

		}
		else
		{
			Debug.Log("Scroll View Unit Click Error, cannot convert type :" + unit.name);
		}


	}

	private void RequestToJoinTeamWithCode(string teamCode)
	{

		// A full team is refused locally with no request: with 5 members and a maximum of 5, the
		// member-limit event is sent.
		if (m_TargetTeam.memberList.Count >= m_TargetTeam.maxMemebers)
		{
			DoozyUI.UIManager.SendGameEvent("JoinError_TeamMemberMax");
		}
		else
		{
			if (m_TargetTeam.hasCodeForJoin)
			{
				m_GlobalTeamMgr.requestJoinTeam(m_TargetTeam, teamCode);
			}
			else
			{
				m_GlobalTeamMgr.requestToJoinTeamWithoutCode(m_TargetTeam);
			}
		}
	}




	public void ResetState()
	{
		m_JoinTeamDialog.ResetState();

		ClearAll();
	}



	public void onCreateNewTeam()
	{
		ResetState();

		m_GlobalTeamMgr.setToTeamCreatePage();
	}

	public void refreshTeamList()
	{
		m_GlobalTeamMgr.requestRefreshTeamList();
	}
}
