/*
 * Fills and controls a campaign detail page. setShowCampaignPageInfo stores the campaign, writes
 * its fields to the labels and shows the page, and the other methods act on that stored campaign.
 * Entering hands the campaign to UICampaignEntrance and closes the page. The leaderboard opens
 * only for running or finished campaigns, and outdoor capture setup goes to the capture console.
 * quitPage clears the stored campaign, so the action methods expect setShowCampaignPageInfo to
 * have run first.
 */
using UnityEngine;
using DoozyUI;
using UnityEngine.UI;
using Vuforia;

public class UICampaignDetailManager : MonoBehaviour
{
    [Header("UI Set")]
    public Text m_UiName;
    public Text m_UiDetailIntro;
    public Text m_UiDate;
    public Text m_UiTimeLimit;
    public Text m_UiQuestCount;
    public Image m_Icon;
    StickmenCampaign m_TargetCampaign;
    public Sprite m_DefaultIcon;

    [Header("UI Transition Page")]
    public UICampaignEntrance m_CampaignEntrance;

    [Space(5)]
    [Header("Leaderboard")]
    public UILeaderboardManager m_LeadboardManager;

    [Space(5)]
    [Header("Capture Outdoor Game")]
    public GameObject m_CaptureToggle;
    public GameObject m_EnterCpn;
    public UICaptureBallConsole mCaptureBallConsole;

    public void setShowCampaignPageInfo(StickmenCampaign cpn, Sprite icon)
    {
        m_TargetCampaign = cpn;
        m_Icon.sprite = icon != null ? icon : m_DefaultIcon;

        m_UiName.text = cpn.campaignName;
        m_UiDate.text = cpn.getCampaignDurationString();
        // The limit is stored in minutes and passed on as seconds; for example, 30 becomes 1800.
        m_UiTimeLimit.text = SolvatiaServerTimeUtils.ConvertToChineseTime(cpn.participantTimeLimit * 60);    // minute
        m_UiDetailIntro.text = cpn.description;
        m_UiQuestCount.text = cpn.questionCount.ToString();

        // prepare to capture 
        if (cpn.campaignType ==  StickmenCampaign.CampaignType.Outdoor
            && cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture
            && StickmenNetwork.Instance.loginResult.isTeacher)
        {
            // Only teachers viewing an outdoor DM_Capture campaign get the capture toggle instead
            // of the enter button; every other case shows the enter button.
            m_CaptureToggle.SetActive(true);
            m_EnterCpn.SetActive(false);
        }
        else
        {
            m_CaptureToggle.SetActive(false);
            m_EnterCpn.SetActive(true);
        }

        // enable gameobject
        gameObject.SetActive(true);
    }

    public void enterCampaign()
    {
        // Inactive and Finished campaigns raise a game event and keep this page open; any other
        // state goes on to the entrance.
        if (m_TargetCampaign.campaignState == StickmenCampaign.CampaignState.Inactive)
        {
            DoozyUI.UIManager.SendGameEvent("CampaignNotActive");
            return;
        }
        else if (m_TargetCampaign.campaignState == StickmenCampaign.CampaignState.Finished)
        {
            DoozyUI.UIManager.SendGameEvent("CampaignFinished");
            return;
        }

        m_CampaignEntrance.showCampaignEntrance(m_TargetCampaign);
        // The page is closed after the entrance is shown, which also drops the stored campaign.
        quitPage();
    }

    public void showLeaderboard()
    {
        if (m_TargetCampaign.campaignState == StickmenCampaign.CampaignState.Running
            || m_TargetCampaign.campaignState == StickmenCampaign.CampaignState.Finished)
        {
            m_LeadboardManager.showRankList(m_TargetCampaign);
        }
        else
        {
            DoozyUI.UIManager.SendGameEvent("LeaderboardNotActive");
        }

    }

    public void quitPage()
    {
        m_TargetCampaign = null;
        gameObject.SetActive(false);
    }

    public void enterOutdoorCaptureBallSet()
    {
        if (mCaptureBallConsole != null)
        {
            mCaptureBallConsole.setEnterPage(m_TargetCampaign);
        }
    }
}
