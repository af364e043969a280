/*
 * Shows one team member in a scroll list. initData casts the row data to UserDataInfo and shows
 * the friendly name, or the uid when there is none, plus the portrait. For the logged-in user it
 * hides the remove button and tints the portrait. It subscribes to the member's update event so
 * portrait changes redraw, and OnDestroy unsubscribes. updateUnitProperty sets remove-button
 * visibility and the captain badge from the captain's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMemberUnits : UIInScrollListUnit 
{
    [Header("Member UI")]
    public Text m_MemeberName;

    public Image m_MemberPortrait;

    public Button m_RemoveButton;

    public Image m_ImgCaptain;

    public Image m_PortraitCircle;
    public Image mMemberPortraitOverlay;

    public Color m_NormalColor = Color.white;
    public Color m_HightlightColor = Color.green;

    public UserDataInfo m_Member {get; protected set;}

    public override void initData (UIInScrollListUnitDataInterface dataInterface, UIAutoLayoutScorllList.OnScrollViewUnitSelected callback)
    {
        base.initData (dataInterface, callback);

        // Data of any other type leaves m_Member null and skips all the display setup below.
        m_Member = dataInterface as UserDataInfo;

        if(null != m_Member)
        {
            m_MemeberName.text = string.IsNullOrEmpty(m_Member.friendlyName) ? m_Member.uid.ToString() : m_Member.friendlyName;

            fulfillUserInfo(m_Member);

            int cachedID = StickmenNetwork.Instance.loginResult.userId;
            if(cachedID == m_Member.uid)
            {
                m_RemoveButton.gameObject.SetActive(false);
            }

            // The overlay is coloured only when the circle is assigned, so both are expected to be
            // set together.
            if (null != m_PortraitCircle)
            {
                m_PortraitCircle.color = cachedID == m_Member.uid ? m_HightlightColor : m_NormalColor;
                mMemberPortraitOverlay.color = cachedID == m_Member.uid ? m_HightlightColor : m_NormalColor; 
            }

            // Matched by the removal in OnDestroy, so the member object stops calling into a row
            // that has been destroyed.
            m_Member.onUserDataUpdated += fulfillUserInfo;
        }
    }

    void OnDestroy()
    {
        if(null != m_Member)
        {
            m_Member.onUserDataUpdated -= fulfillUserInfo;
        }
    }

    private void fulfillUserInfo(UserDataInfo info)
    {
        m_MemberPortrait.sprite = info.getPortraitImage();
    }

    /// <summary>
    /// The remove button shows only in captain control mode and only on non-captain rows. With
    /// captain 7 in control mode, it is hidden on member 7's row and shown on the others, including
    /// the logged-in user's row that initData hid. The captain badge follows the id whatever the
    /// mode.
    /// </summary>
    public void updateUnitProperty(bool captainControlMode, int captainID)
    {
        if(captainControlMode)
        {
            if(captainID == m_Member.uid)
            {
                m_RemoveButton.gameObject.SetActive(false);
            }
            else
            {
                m_RemoveButton.gameObject.SetActive(true);
            }
        }
        else
        {
            m_RemoveButton.gameObject.SetActive(false);
        }

        m_ImgCaptain.enabled = (m_Member.uid == captainID);
    }

    #region UI Callback
    //captain only
    public void onRemoveMember()
    {
        // Reports this row through the inherited click callback.
        m_UnitClickCB(this);
    }
    #endregion
}
