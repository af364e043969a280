/*
 * Shows one team in the selection list as its name followed by member count and maximum, so a team
 * named Blue with 3 of its 5 places filled reads "Blue(3/5)". A click is forwarded to the list's
 * selection handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITeamUnits : UIInScrollListUnit {

	// team reference variable
	public CampaignTeam m_Team
	{
		get;
		protected set;
	}

	[Header("Team UI")]
	public Text m_TeamName;
	public Button m_JoinButton;

	public string m_JoinedText;
	public string m_ToJoinText;
	public string m_CaptainText;

	
	public override void initData(UIInScrollListUnitDataInterface dataInterface, UIAutoLayoutScorllList.OnScrollViewUnitSelected callback)
	{
		base.initData(dataInterface, callback);
		m_Team = dataInterface as CampaignTeam;

		if (m_Team != null)
		{
			m_TeamName.text = m_Team.friendlyName + "(" + m_Team.memberList.Count + "/" + m_Team.maxMemebers + ")";
		}
	}


	public void onTeamSelect()
	{
		m_UnitClickCB(this);
	}
	
	
}
