/*
 * Shows one campaign row. initCampaignData fills in the name, state text, duration and a colour
 * for the state, stores the click callback, and starts an icon download when a path is given.
 * onEnterCampaign sends the campaign and whatever icon sprite is showing back through that
 * callback, or raises IllegalCampaignData when the campaign fails its legality check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DoozyUI;

public class UICampaignUnit : MonoBehaviour 
{
    /// <summary>
    /// Assigned in the inspector. UICampaignManager sets the row's vertical position through it.
    /// </summary>
    public RectTransform rectTrans;

    public Image m_Icon;

    public Text m_CampaignText;
    public Text m_CampaignProgress;
    public Text m_CampaignTime;

    [Space(5)]
    [Header("Color Set")]
    public Color m_CampaignNotStart;
    public Color m_CampaignRunning;
    public Color m_CampaignFinished;
    public Color m_CampaignUnknown;

    public StickmenCampaign m_Campaign {get; private set;}

    #region Logical Functions
    private UICampaignManager.OnClickCampaign m_Callback;

    public void initCampaignData (StickmenCampaign cpn, UICampaignManager.OnClickCampaign clickCB)
    {
        m_Campaign = cpn;
        m_Callback = clickCB;

        m_CampaignText.text = cpn.campaignName;
        m_CampaignProgress.text = cpn.getStateString();
        // Any state other than the three listed keeps the unknown colour.
        var color = m_CampaignUnknown;
        switch(cpn.campaignState)
        {
            case StickmenCampaign.CampaignState.WaitForStart: color = m_CampaignNotStart;break;
            case StickmenCampaign.CampaignState.Running: color = m_CampaignRunning;break;
            case StickmenCampaign.CampaignState.Finished: color = m_CampaignFinished;break;
        }
        m_CampaignProgress.color = color;
        m_CampaignTime.text = cpn.getCampaignDurationString();

        if(false == string.IsNullOrEmpty(cpn.iconPath))
        {
            StartCoroutine(asyncLoadImage(cpn.iconPath));
        }

    }

    /// <summary>
    /// Replaces the icon only when the download reports no error; otherwise the existing sprite
    /// stays. The new sprite copies the current sprite's pivot, so m_Icon needs a sprite assigned
    /// beforehand.
    /// </summary>
    IEnumerator asyncLoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if(string.IsNullOrEmpty(www.error))
        {
            var tex = www.texture;
            var image = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), m_Icon.sprite.pivot);
            m_Icon.sprite = image;
        }
        www.Dispose();
    }
    #endregion


    #region UI Callback
    public void onEnterCampaign()
    {
        if(m_Campaign.IsLegalCampaign)
        {
            // Sends the downloaded icon if the coroutine has finished, and the placeholder sprite
            // otherwise.
            m_Callback(m_Campaign, m_Icon.sprite);
        }
        else
        {
            UIManager.SendGameEvent("IllegalCampaignData");
        }
    }
    #endregion
}
