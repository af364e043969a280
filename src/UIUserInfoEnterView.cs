/*
 * Fills the portrait, name and school fields from the logged-in user on Awake. It keeps them
 * current by subscribing to that user's update event, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUserInfoEnterView : MonoBehaviour
{
    public Image m_Portrait;
    public Text m_UserName;
    public Text m_SchoolName;

    private UserDataInfo selfUser;

	// Use this for initialization
	void Awake ()
    {
        selfUser = StickmenNetwork.Instance.userDataManager.loginedUser;
        // With no logged-in user at Awake, the fields are left as they are and a later login is
        // not picked up.
        if (selfUser != null)
        {
            fulfillUserInfo(selfUser);

            // set user changed callback
            selfUser.onUserDataUpdated += fulfillUserInfo;
        }
	}

    void OnDestroy()
    {
        if (selfUser != null)
        {
            // Unhooks from the same user instance captured in Awake, so it stops calling into a
            // destroyed view.
            selfUser.onUserDataUpdated -= fulfillUserInfo;
        }
    }

    // fulfil the info based on the user data
    private void fulfillUserInfo(UserDataInfo info)
    {
        m_Portrait.sprite = info.getPortraitImage();
        m_UserName.text = info.friendlyName;
        m_SchoolName.text = info.schoolName;
    }
}
