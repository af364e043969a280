/*
 * Builds the scrollable campaign list from the network singleton's campaign data and turns UI
 * event names into notifications. Start asks the server for the campaign list, and when that
 * answers, RequestServerData fetches campaign data and calls setCampaignList. setCampaignList
 * destroys the old rows, creates one prefab per campaign that passes the state filter, and stacks
 * them with recalcCampaignArea. The isUpdatingContent flag keeps fetches from overlapping.
 * Clicking a row passes its campaign and icon to the detail manager, and logout resets the static
 * one-time drag hint flag before loading the login scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DoozyUI;

public class UICampaignManager : MonoBehaviour
{
    //General Settings
    public GameObject m_CampaignUnitPrefab;
    public UICampaignEntrance m_CampaignEntrance;

    [Header("Campaign UI Area")]
    public RectTransform m_CampaignListRect;
    public RectTransform m_UnitAnchor;
    public SolvatiaScrollRect m_CustomScroll;
    /// <summary>
    /// Vertical step in pixels between rows. recalcCampaignArea moves each row down by this amount
    /// and also sets the list rect's height to it.
    /// </summary>
    public int m_CampaignBarheight = 250;

    public Text m_NotifyCampaginText;

    /// <summary>
    /// After recalcCampaignArea this is zero or negative: minus the height of all rows, so 3 rows
    /// at 250 give -750.
    /// </summary>
    public int fullOffsetToTop {get; private set;}

    /// <summary>
    /// Rows currently placed under m_UnitAnchor. setCampaignList destroys and rebuilds all of them
    /// on every call, so no row state survives a refresh.
    /// </summary>
    protected List<UICampaignUnit> units = new List<UICampaignUnit>();
    /// <summary>
    /// True while a campaign data request is pending. Only the request callback clears it, so if
    /// that callback never runs, no later refresh can start.
    /// </summary>
    private bool isUpdatingContent = false;

    [Header("Transition UI")]
    public UICampaignDetailManager m_CampaignDetailManager;

    #region Mono Life Cycle
    void Start ()
    {
        m_CampaignEntrance.setToDefault();

        // A refresh only happens once the server campaign list request returns, and it happens
        // whatever result code comes back. Passing true keeps the initial load from showing the
        // "refreshed" or "failed" toast. Without the network singleton nothing is requested.
        if (null != StickmenNetwork.Instance)
        {
            StickmenNetwork.Instance.OnGetServerCampaignList((StickmenNetwork.RequestResult resultCode) =>
            {
                RequestServerData(true);
            });

            StickmenNetwork.Instance.CheckStepCounts();
        }

        // The flag is static, so it outlives scene reloads and the drag-to-refresh hint shows once
        // until ConfirmLogout resets it.
        if(false == sNotifyOperation)
        {
            sNotifyOperation = true;
            OnGameEvent("NotifyDragToUpdateList");
        }
    }
    #endregion

    /// <summary>
    /// Does nothing while a request is pending or when there is no network singleton. On success
    /// the list is rebuilt from the new data. initialUpdate only suppresses the toasts; the rebuild
    /// still happens.
    /// </summary>
    public void RequestServerData(bool initialUpdate = false)
    {
        if(isUpdatingContent || null == StickmenNetwork.Instance)
        {
            return;
        }

        isUpdatingContent = true;

        StickmenNetwork.Instance.OnGetServerCampaignData ((StickmenNetwork.RequestResult result) =>
        {
            if(StickmenNetwork.RequestResult.Succeed == result)
            {
                setCampaignList();
                if(false == initialUpdate)
                {
                    OnGameEvent("CampaignListRefreshed");
                }
            }
            else
            {
                if(false == initialUpdate)
                {
                    OnGameEvent("CampaignListRefreshedFailed");
                }
            }

            // Cleared on both outcomes, so a failed fetch does not block the next refresh.
            isUpdatingContent = false;
        });
    }

    /// <summary>
    /// Static, so every instance shares it and it keeps its value across scene loads.
    /// </summary>
    static bool sNotifyOperation = false;

    #region Campaign List
    /// <summary>
    /// Reads StickmenNetwork.Instance.campaignData directly, so the singleton must exist when this
    /// runs, including when it is called through setFilter.
    /// </summary>
    public void setCampaignList()
    {
        // Listeners from the previous rows are removed before those rows are destroyed, so the
        // scroll event only reaches buttons that still exist.
        m_CustomScroll.proximateClick.RemoveAllListeners();

        //clear existing
        foreach(var item in units)
        {
            Destroy(item.gameObject);
        }
        units.Clear();

        var dataSet = StickmenNetwork.Instance.campaignData;
        if(null != dataSet && null != dataSet.campaignsList)
        {
            foreach(var item in dataSet.campaignsList)
            {
                // A filter of -1 keeps every campaign. Any other value keeps only campaigns whose
                // state, cast to int, equals it.
                if((int)item.campaignState == mCampaignFilter || mCampaignFilter == -1)
                {
                    var child = Instantiate(m_CampaignUnitPrefab, m_UnitAnchor);
                    var ui = child.GetComponent<UICampaignUnit>();
                    var inScrollButton = child.GetComponent<SolvatiaInScrollButton>();
                    if(null != inScrollButton)
                    {
                        // Subscribes the row's in-scroll button to the scroll's proximateClick
                        // event. The next rebuild clears these listeners at its start.
                        m_CustomScroll.proximateClick.AddListener(inScrollButton.OnOuterScrollApproximateEndDrag);
                    }

                    ui.initCampaignData(item, onClickCampaign);

                    units.Add(ui);
                }
            }

            // Layout runs only when data exists. With null data, units stays empty and the notice
            // below is shown instead.
            recalcCampaignArea();
        }

        // An empty result shows a message chosen by casting the current filter back to a campaign
        // state.
        if(0 == units.Count)
        {
            m_NotifyCampaginText.enabled = true;

            m_NotifyCampaginText.text = GetNotifyText((StickmenCampaign.CampaignState)mCampaignFilter);
        }
        else
        {
            m_NotifyCampaginText.enabled = false;
        }
    }

    /// <summary>
    /// Stacks rows top-down: each row's anchored y is the running offset, which then drops by the
    /// bar height. For 3 rows at 250, the y values are 0, -250 and -500, fullOffsetToTop ends at
    /// -750, and the anchor's height becomes 750 so the content covers every row.
    /// </summary>
    private void recalcCampaignArea()
    {
        fullOffsetToTop = 0;

        var rect = m_CampaignListRect.sizeDelta;
        rect.y = m_CampaignBarheight;
        m_CampaignListRect.sizeDelta = rect;
        foreach(var item in units)
        {
            var pos = item.rectTrans.anchoredPosition;
            pos.y = fullOffsetToTop;
            item.rectTrans.anchoredPosition = pos;

            fullOffsetToTop -= m_CampaignBarheight;
        }

        rect = m_UnitAnchor.sizeDelta;
        rect.y = Mathf.Abs(fullOffsetToTop);
        m_UnitAnchor.sizeDelta = rect;
    }
    #endregion

    #region Select category
    /// <summary>
    /// Accepts -1 (show all) through 5. Any other value is ignored and nothing is rebuilt. A valid
    /// value rebuilds from the cached data without a new request.
    /// </summary>
    public void setFilter(int cpnState)
    {
        if(cpnState >= -1 && cpnState <= 5)
        {
            mCampaignFilter = cpnState;

            setCampaignList();
        }
    }

    /// <summary>
    /// Signature of the callback rows invoke when clicked, passing their campaign and the icon
    /// sprite they currently show.
    /// </summary>
    public delegate void OnClickCampaign(StickmenCampaign cpn, Sprite spr);

    int mCampaignFilter = -1;
    private void onClickCampaign(StickmenCampaign cpn, Sprite spr)
    {
        m_CampaignDetailManager.setShowCampaignPageInfo(cpn, spr);
    }
    #endregion

    /// <summary>
    /// Only Finished, WaitForStart and Running have their own message. Every other value falls to
    /// the default case, so the initial value of ret is always replaced.
    /// </summary>
    string GetNotifyText(StickmenCampaign.CampaignState state)
    {
        string ret = "当前没有活动";

        switch(state)
        {
            case StickmenCampaign.CampaignState.Finished: ret = "没有已完成活动";break;
            case StickmenCampaign.CampaignState.WaitForStart: ret = "没有未开始活动";break;
            case StickmenCampaign.CampaignState.Running: ret = "没有进行中活动";break;
            default: ret = "没有该类活动";break;
        }

        return ret;
    }

    #region SolvatiaScroll
    /// <summary>
    /// The point argument is ignored. Every call starts a refresh, which RequestServerData drops if
    /// one is already running.
    /// </summary>
    public void onScrollRectSet(Vector2 rectPoint)
    {
        RequestServerData();
    }
    #endregion

    /// <summary>
    /// Unknown event names do nothing. Refresh results use the short template for 1.5 seconds and
    /// the drag hint for 3 seconds. OnARSceneLoading switches the entrance to its loading state and
    /// shows no notification. Every other listed event shows a five-second notification.
    /// </summary>
    public void OnGameEvent(string gameEvent)
    {
        switch(gameEvent)
        {
            case "NetworkGetDataError":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "更新失败");
                break;
            case "OnARSceneLoading":
                    m_CampaignEntrance.setLoadingSceneOn();
                break;
            case "CampaignListRefreshedFailed":
                    UIManager.ShowNotification("ShortNotification", 1.5f, false, string.Empty, "获取失败");
                break;
            case "CampaignListRefreshed":
                    UIManager.ShowNotification("ShortNotification", 1.5f, false, string.Empty, "列表已刷新");
                break;
            case "LeaderboardNotActive":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "当前活动排行榜尚未开启");
                break;
            case "NotStudentAccount":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "请以学生账户登录");
                break;
            case "CampaignNotActive":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "该活动尚未上线");
                break;
            case "DownloadStartFail":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "内部资源检测失败，无法发起下载");
                break;
            case "CampaignFinished":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "活动已结束");
                break;
            case "DownloadParticipantsInfoFail":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "活动成员信息更新失败");
                break;
            case "DownloadFail":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "下载失败，请检查网络");
                break;
            case "UnknwonCampaignType":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "数据校验错误。未知的活动类型");
                break;
            case "NeedCampaignCode":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "请输入活动码");
                break;
            case "JoinCampaignExpired":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "加入失败。活动已结束");
                break;
            case "JoinCampaignPwdError":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "加入失败。活动码错误");
                break;
            case "JoinCampaignSchoolError":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "加入失败。学校验证错误");
                break;
            case "JoinCampaignUnknownError":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "无效活动");
                break;
            case "RequestQuestFail":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "无法获取活动数据");
                break;
            case "CampaignWaitForStart":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "活动尚未开始");
                break;
            case "OnlyStudentAllow":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "活动仅限学生参加");
                break;
            case "IllegalCampaignData":
                    UIManager.ShowNotification("StickmenNotification", 5.0f, false, string.Empty, "数据错误");
                break;
            case "NotifyDragToUpdateList":
                    UIManager.ShowNotification("ShortNotification", 3.0f, false, string.Empty, "下拉可更新活动列表");
                break;
        }
    }

    /// <summary>
    /// Only LogoutRequest is handled. The confirm dialog gets one action, ConfirmLogout, for its
    /// first button and nothing for cancel.
    /// </summary>
    public void OnButtonClick(string buttonName)
    {
        switch(buttonName)
        {
            case "LogoutRequest":
                UIManager.ShowNotification("ConfirmCancelNotification", -1f, false, "是否要退出当前帐号？", new string[]{"OkButton", "CancelButton"}, new string[]{"确定", "取消"}, new UnityEngine.Events.UnityAction[]{ConfirmLogout}, null);
                break;
        }
    }

    /// <summary>
    /// Without the network singleton it only writes a log. Otherwise it resets the hint flag so the
    /// next session shows the hint again, logs the user out, and loads the login scene
    /// synchronously.
    /// </summary>
    void ConfirmLogout()
    {
        if(null == StickmenNetwork.Instance)
        {
            Debug.Log("编辑器中，只能从登录界面进入时，才能退出");
            return;
        }

        sNotifyOperation = false;

        StickmenNetwork.Instance.UserLogout ();
        SceneManager.LoadScene(GlobalSettings.UNITY_LOGIN_SCENE);
    }
}
