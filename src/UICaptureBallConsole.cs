/*
 * Drives a start/stop panel for the scoring ball of an outdoor capture campaign. setEnterPage
 * shows the panel only for that campaign kind and asks the server for the current ball state. The
 * start and stop buttons send a toggle request, and both kinds of reply land in callbacks that
 * read the JSON "code" field. Every change of mStateCode goes through setState, which also sets
 * the label text and which buttons can be pressed. While a request is out the state is Querying or
 * Operating, and further presses are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICaptureBallConsole : MonoBehaviour {

    /// <summary>
    /// Order matters: each value's integer is the index of its label in mStateCodeText, so the two
    /// lists must stay aligned.
    /// </summary>
    protected enum StateCode
    {
        Unknown,            // 状态未知
        Querying,           // 获取状态中
        WaitForStart,       // 未开始活动（可以控制跳出活动）
        Running,            // 活动进行中（可以控制得分球）
        Stop,               // 活动暂停中（可以控制跳出活动）
        Operating,          // 执行控制操作中
    }

    [Space(5)]
    [Header("UI Sets")]
    public Text m_StateText;
    public Button m_StartBtn;
    public Button m_StopBtn;

    protected StickmenCampaign mCampaign;

    /// <summary>
    /// Six labels, one per StateCode in declaration order. A new state without a label here would
    /// make setState index past the end.
    /// </summary>
    private string[] mStateCodeText = new string[]
    {
        "未知状态",
        "状态查询中",
        "未在活动期间",
        "进行中",
        "停止",
        "更新中"
    };

    /// <summary>
    /// State from before the current start/stop press. It is restored when the request fails or a
    /// stop is refused.
    /// </summary>
    private StateCode mPrevState = StateCode.Unknown;
    private StateCode mStateCode = StateCode.Unknown;

    public void setEnterPage(StickmenCampaign cpn)
    {
        mCampaign = cpn;

        // For any other campaign kind, the panel's active state is left as it is and no query is
        // sent.
        if (cpn.campaignType == StickmenCampaign.CampaignType.Outdoor &&
            cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            gameObject.SetActive(true);
            setState(StateCode.Querying);

            // 先查询当前得分球状态
            StickmenNetwork.Instance.UpdateCampaignCaptureBallstate(cpn, onGetCaptureState);
        }
    }
    
    // 查询当前得分球状态的回调
    private void onGetCaptureState(StickmenNetwork.RequestResult result, string content)
    {
        bool resolved = false;
        if (result == StickmenNetwork.RequestResult.Succeed && !string.IsNullOrEmpty(content))
        {
            // 先检查是否出现这个活动的特定错误码
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(content);
            LitJson.JsonData codeData = data["code"];
            if (codeData != null && codeData.IsInt)
            {
                // Code 1 means the ball is running. Any other integer, such as 0 or 2, is read as
                // stopped.
                if (codeData.ValueAsInt() == 1)
                {
                    setState(StateCode.Running);
                }
                else
                {
                    setState(StateCode.Stop);
                }

                resolved = true;
            }
        }

        // A failed request, an empty body, or a null or non-integer code ends in Unknown, which
        // disables both buttons.
        if (!resolved)
        {
            setState(StateCode.Unknown);
        }
    }

    // 开始倒计时按键
    public void startBallMove()
    {
        // Presses are ignored while a request is in flight, so two requests never overlap.
        if (mStateCode != StateCode.Operating && mStateCode != StateCode.Querying)
        {
            // 先把UI置灰
            if (mStateCode == StateCode.Running || mStateCode == StateCode.Stop)
            {
                // Only Running and Stop are worth restoring later. From Unknown or WaitForStart, a
                // failure falls back to Unknown.
                mPrevState = mStateCode;
            }
            else
            {
                mPrevState = StateCode.Unknown;
            }
            setState(StateCode.Operating);

            StickmenNetwork.Instance.setCampaignCaptureBallStateChange(mCampaign, true, onCaptureBallStateChanged);
        }
    }

    // 停止倒计时按键
    public void stopBallMove()
    {
        // Same guard and saved state as startBallMove; only the toggle flag sent to the server
        // differs.
        if (mStateCode != StateCode.Operating && mStateCode != StateCode.Querying)
        {
            // 先把UI置灰
            if (mStateCode == StateCode.Running || mStateCode == StateCode.Stop)
            {
                mPrevState = mStateCode;
            }
            else
            {
                mPrevState = StateCode.Unknown;
            }
            setState(StateCode.Operating);

            StickmenNetwork.Instance.setCampaignCaptureBallStateChange(mCampaign, false, onCaptureBallStateChanged);
        }
    }

    // 通知服务器开始和停止变更倒计时的回调
    private void onCaptureBallStateChanged(StickmenNetwork.RequestResult result, bool toggleState, string content)
    {
        if (result == StickmenNetwork.RequestResult.Succeed)
        {
            // 检查返回错误码是否是活动正在进行
            LitJson.JsonData recvData = LitJson.JsonMapper.ToObject(content);
            // 暂定错误时不刷新状态跟玩法相关
            int resultCode = 1;         // 上一次的状态保持不变
            // With no integer code the default of 1 stands, so the reply counts as success in
            // either direction.
            LitJson.JsonData codeData = recvData["code"];
            if (codeData != null && codeData.IsInt)
            {
                resultCode = codeData.ValueAsInt();
            }
            
            if (toggleState)
            {
                if (resultCode == 1)
                {
                    // 请求成功开启后，返回成功
                    setState(StateCode.Running);
                }
                else if (resultCode == 2)
                {
                    // 请求开启后，返回不在期间
                    setState(StateCode.WaitForStart);
                }
                else
                {
                    // 请求开启后，返回错误
                    setState(StateCode.Unknown);
                }
            }
            else
            {
                if (resultCode == 1)
                {
                    // 请求成功关闭后，返回成功
                    setState(StateCode.Stop);
                }
                else
                {
                    // A refused stop leaves the ball as it was, so the state from before the press
                    // comes back.
                    setState(mPrevState);
                }
            }
        }
        else
        {
            // A failed request restores the saved state. For example, the state returns to Running
            // when a stop press got no successful reply.
            setState(mPrevState);
        }
    }

    // 设定处理当前活动状态
    private void setState(StateCode code)
    {
        mStateCode = code;
        // The cast works because the StateCode values run from 0 to 5, matching the label array.
        m_StateText.text = mStateCodeText[(int)mStateCode];

        // 根据新的状态更新按钮的可用性
        switch (code)
        {
            case StateCode.Unknown:
                m_StartBtn.interactable = false;
                m_StopBtn.interactable = false;
                break;
            case StateCode.Querying:
                m_StartBtn.interactable = false;
                m_StopBtn.interactable = false;
                break;
            case StateCode.WaitForStart:
                m_StartBtn.interactable = true;
                m_StopBtn.interactable = false;
                break;
            case StateCode.Running:
                m_StartBtn.interactable = false;
                m_StopBtn.interactable = true;
                break;
            case StateCode.Stop:
                m_StartBtn.interactable = true;
                m_StopBtn.interactable = false;
                break;
            case StateCode.Operating:
                m_StartBtn.interactable = false;
                m_StopBtn.interactable = false;
                break;
            default:
                break;
        }
    }
}
