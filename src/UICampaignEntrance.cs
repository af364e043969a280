/*
 * Runs the entry flow for one campaign. showCampaignEntrance sets the campaign and refills any
 * saved code, and checkAndEnterCampaignMap starts a chain of asynchronous network calls, each one
 * started from the previous one's callback. The chain joins with the code, fetches question data,
 * downloads resources and fetches participant info, advancing the loading bar at each step, and
 * then either opens the team-set page or enters the campaign scene. A failure at any step restores
 * the input mode and raises a DoozyUI game event. enterCampaignScene checks the join once more and
 * then either reports the wait until the start or loads the scene for the campaign type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UICampaignEntrance : MonoBehaviour
{
    public GameObject m_CampaignEntrance;

    [Header("UI Sets Select")]
    public InputField m_CampignCodeInput;
    public GameObject m_BtnQuit;
    public GameObject m_BtnCommit;

    [Header("UI Sets Loading")]
    public GameObject m_LoadignGroup;
    public Slider m_LoadingProgress;
    public Text m_ProgressText;

    [Header("UI Scene Loading")]
    public GameObject m_CampaignEntraceGroup;
    public GameObject m_LoadingText;

    [Header("UI Team Set")]
    public UITeamManager m_TeamManager;

    StickmenCampaign m_Campaign;

    /// <summary>
    /// Seconds until the campaign starts, set from each join check and clamped so it is never below
    /// zero.
    /// </summary>
    int m_TimeCountToStart;

    /// <summary>
    /// Blocks a second enterCampaignScene while a join check is pending; it is cleared inside that
    /// check's callback.
    /// </summary>
    bool m_InEnterChecking = false;

    public void BackToMainPage()
    {
        m_CampignCodeInput.text = string.Empty;
        m_CampaignEntrance.SetActive(false);
        resetToDefault();
    }

    public void setLoadingSceneOn()
    {
        // Shows the entrance with only the loading text, hiding the code entry group.
        m_CampaignEntrance.SetActive(true);
        m_CampaignEntraceGroup.SetActive(false);
        m_LoadingText.SetActive(true);
    }

    public void showCampaignEntrance(StickmenCampaign cpn)
    {
        resetToDefault();
        m_Campaign = cpn;
        m_CampaignEntrance.SetActive(true);
        m_CampignCodeInput.text = string.Empty;

        string savedCode;
        // The input is cleared first, so a campaign with no cached code starts empty instead of
        // showing the previous campaign's code.
        if (m_CampignCodeInput != null && StickmenNetwork.Instance.userLocalCache.tryGetCampaginCode(cpn.campaignUID, out savedCode))
        {
            m_CampignCodeInput.text = savedCode;
        }
    }

    public void checkAndEnterCampaignMap()
    {
        // Does nothing until showCampaignEntrance has set a campaign.
        if (m_Campaign == null)
        {
            return;
        }

        // if lack of input
        if (m_CampignCodeInput.text.Length == 0)
        {
            DoozyUI.UIManager.SendGameEvent("NeedCampaignCode");
            return;
        }

        // check
        if (StickmenNetwork.Instance.campaignData.selectCampaignTarget(m_Campaign.campaignUID) != null)
        {
            // The flow goes on only when selectCampaignTarget returns non-null; teacher accounts
            // are then refused and students go on to join.
            if (StickmenNetwork.Instance.loginResult.isTeacher)
            {
                DoozyUI.UIManager.SendGameEvent("OnlyStudentAllow");
            }
            else
            {
                RequestJoinCampaign();
            }
        }
    }

    public void RequestJoinCampaign()
    {
        // Hides the code input and buttons so the join cannot be sent again while the chain is
        // running.
        setToLoadingUIMode();

        m_TimeCountToStart = 0;
        StickmenNetwork.Instance.OnCheckJoinCampaign(m_Campaign.campaignUID, m_CampignCodeInput.text, 
            (StickmenCampaign.JoinState state, int campaignleftTime, int timeToStart) => 
        {
            setLoadingProgress(0.05f);
            if (state == StickmenCampaign.JoinState.Succeed)
            {
                // success
                StickmenNetwork.Instance.campaignData.activeCampaignTarget.setCampaignLeftTime(campaignleftTime);
                // A negative start delay is clamped to 0, meaning the campaign has already
                // started.
                m_TimeCountToStart = Mathf.Max(timeToStart, 0);

                // save to disk
                StickmenNetwork.Instance.campaignData.saveCampaignData();
                // The code is cached under the campaign UID only after a successful join, and
                // showCampaignEntrance later reads it from there.
                StickmenNetwork.Instance.userLocalCache.addCampaignCode(StickmenNetwork.Instance.campaignData.activeCampaignTarget.campaignUID, m_CampignCodeInput.text);
                StickmenNetwork.Instance.userLocalCache.saveUserCache();

                RequestCampaignQuestionData();
                return;
            }
            else
            {
                // For any failed state the inputs come back first and then the matching event is
                // raised; a state not listed raises no event.
                resetToDefault();

                switch (state)
                {
                    case StickmenCampaign.JoinState.Expired:
                        DoozyUI.UIManager.SendGameEvent("JoinCampaignExpired");
                        break;
                    case StickmenCampaign.JoinState.PasswordError:
                        DoozyUI.UIManager.SendGameEvent("JoinCampaignPwdError");
                        break;
                    case StickmenCampaign.JoinState.SchoolError:
                        DoozyUI.UIManager.SendGameEvent("JoinCampaignSchoolError");
                        break;
                    case StickmenCampaign.JoinState.Unknown:
                        DoozyUI.UIManager.SendGameEvent("JoinCampaignUnknownError");
                        break;
                    default:
                        break;
                }
                return;
            }
        }
            );
    }

    void RequestCampaignQuestionData()
    {
        StickmenNetwork.Instance.OnGetServerQuestionData(m_Campaign.campaignUID, (StickmenNetwork.RequestResult result) =>
        {
            setLoadingProgress(0.1f);
            if (result == StickmenNetwork.RequestResult.Succeed)
            {
                // when campaign is ready, check and download resources if need
                CheckAndDownloadCampaignResource();
            }
            else
            {
                resetToDefault();
                DoozyUI.UIManager.SendGameEvent("RequestQuestFail");
            }
            return;
        }
            );
    }

    void CheckAndDownloadCampaignResource()
    {
        // setLoadingProgress is passed on with the range 0.1 to 0.85, which lies between the 0.1
        // set before this call and the 0.9 set after it. A false return raises DownloadStartFail,
        // separately from the completion callback.
        bool res = StickmenNetwork.Instance.campaignData.downloadResourceInNeed(setLoadingProgress, new Vector2(0.1f, 0.85f),
            (StickmenNetwork.RequestResult result) =>
        {
            if (result == StickmenNetwork.RequestResult.Succeed)
            {
                onCampaignDataPrepared();
            }
            else
            {
                resetToDefault();
                DoozyUI.UIManager.SendGameEvent("DownloadFail");
            }
            return;
        }
            );
        if (!res)
        {
            resetToDefault();
            DoozyUI.UIManager.SendGameEvent("DownloadStartFail");
        }
    }

    void onCampaignDataPrepared()
    {
        // set loading 0.9f
        setLoadingProgress(0.9f);

        // 2. notify campaign list to update
        StickmenNetwork.Instance.OnGetCampaignPaticipantsInfo(m_Campaign, onCampaignParticipantsInfoPrepared);
    }

    void onCampaignParticipantsInfoPrepared(StickmenNetwork.RequestResult reqResult)
    {
        // set loading 1.0f
        setLoadingProgress(1.0f);

        if (reqResult != StickmenNetwork.RequestResult.Succeed)
        {
            resetToDefault();
            DoozyUI.UIManager.SendGameEvent("DownloadParticipantsInfoFail");
            return;
        }

        // set if trans to team-set-page
        if (m_Campaign.teamType == StickmenCampaign.CampaignTeamType.None)
        {
            // Without teams, the user is added as a participant and the scene entry starts; with
            // teams, the team-set page takes over and the inputs are restored behind it.
            addUserToCampaign();
            enterCampaignScene();
        }
        else
        {
            transToSetTeam();

            // reset input usable  if can not trans
            resetToDefault();
        }
    }

    protected void transToSetTeam()
    {
        m_TeamManager.showTeamSet(m_Campaign);
    }

    public void enterCampaignScene()
    {
        if (m_InEnterChecking)
            return;
        m_InEnterChecking = true;

        // 3. check campaign join state agatin

        StickmenNetwork.Instance.OnCheckJoinCampaign(m_Campaign.campaignUID, m_CampignCodeInput.text, 
            (StickmenCampaign.JoinState state, int campaignleftTime, int timeToStart) =>
        {
            StickmenNetwork.Instance.campaignData.activeCampaignTarget.setCampaignLeftTime(campaignleftTime);
            m_TimeCountToStart = Mathf.Max(timeToStart, 0);

            // refresh state
            m_Campaign.updateState();

            if (m_TimeCountToStart > 0)
            {
                // For a wait of 5400 s, hours is 1 and the message is in hours; 150 s gives 0
                // hours and 2 minutes; 45 s falls through to seconds. mins holds the total minutes
                // and is only used when hours is 0.
                int hours = m_TimeCountToStart / 3600;
                int mins = m_TimeCountToStart / 60;
                int secs = m_TimeCountToStart % 60;

                string msg;
                if (hours > 0)
                {
                    msg = string.Format("距离活动开始还有{0}小时", hours);
                }
                else if (mins > 0)
                {
                    msg = string.Format("距离活动开始还有{0}分钟", mins);
                }
                else
                {
                    msg = string.Format("距离活动开始还有{0}秒", secs);
                }
                DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, msg, null);
                // The entrance returns to its input mode, so the user can try again after the
                // wait.
                resetToDefault();
            }
            else
            {
                // talkdingdata 
                Dictionary<string, object> eventData = new Dictionary<string, object>();
                // Analytics records the entry as the campaign UID and name joined by an
                // underscore.
                eventData.Add(StickmenTalkingDataUtils.CustomEvent.EnterCPN.ToString(), m_Campaign.campaignUID + "_" + m_Campaign.campaignName);
                TalkingDataGA.OnEvent("Campaign", eventData);

                if (m_Campaign.campaignType == StickmenCampaign.CampaignType.Indoor)
                {
                    // Indoor campaigns load the game scene directly. Outdoor campaigns first pass
                    // the campaign data and UID to the native side and then load the transition
                    // scene.
                    SceneManager.LoadScene(GlobalSettings.UNITY_GAME_SCENE);
                }
                else if (m_Campaign.campaignType == StickmenCampaign.CampaignType.Outdoor)
                {
                    PlatformHelper.SetCampaignInfo(StickmenNetwork.Instance.campaignData.ToNativeInteractiveJsonString());

                    NativeInteractive.SetUnitySceneFinish(NativeInteractive.InnerSceneType.MainScene);
                    NativeInteractive.CampaignIndexForNative = m_Campaign.campaignUID;
                    SceneManager.LoadScene(GlobalSettings.UNITY_TRANSITION_SCENE);
                }
                else
                {
                    DoozyUI.UIManager.SendGameEvent("UnknwonCampaignType");
                }
            }
            // Cleared on every outcome, so a later call can check again.
            m_InEnterChecking = false;
            return;
        });
    }



    /// <summary>
    /// Restores the input mode and zeroes the progress bar after any failure; it neither hides the
    /// entrance nor clears the campaign.
    /// </summary>
    public void resetToDefault()
    {
        m_CampignCodeInput.gameObject.SetActive(true);
        m_BtnQuit.SetActive(true);
        m_BtnCommit.SetActive(true);

        m_LoadignGroup.SetActive(false);

        m_LoadingProgress.value = 0;
        if (m_ProgressText != null)
        {
            m_ProgressText.text = "0%";
        }
    }

    public void setToLoadingUIMode()
    {
        m_CampignCodeInput.gameObject.SetActive(false);
        m_BtnQuit.SetActive(false);
        m_BtnCommit.SetActive(false);

        m_LoadignGroup.SetActive(true);

        m_LoadingProgress.value = 0;
        if (m_ProgressText != null)
        {
            m_ProgressText.text = "0%";
        }
    }

    public void setLoadingProgress(float percent)
    {
        m_LoadingProgress.value = percent;
        // The value is truncated toward zero, so 0.256 shows as 25%.
        int shownPercent = (int)(percent * 100);
        if (m_ProgressText != null)
        {
            m_ProgressText.text = shownPercent + "%";
        }
    }

    public void setToDefault()
    {
        // Unlike resetToDefault, this closes the team-set page and hides this whole object.
        m_TeamManager.quitTeamSet();
        gameObject.SetActive(false);
    }

    void addUserToCampaign()
    {
        UserDataInfo user = StickmenNetwork.Instance.userDataManager.loginedUser;

        // A user already listed under the same member id is not added a second time.
        CampaignPaticipantUnit unit = m_Campaign.getParticipantsByMemberId(user.uid);
        if (unit != null)
        {
            return;
        }
        m_Campaign.addPaticipant(new CampaignMemberPerson(m_Campaign.campaignUID, user));
    }
}
