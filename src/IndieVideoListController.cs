/*
 * Fills the video list on start, shows the empty-list hint only when the list holds no videos, and
 * restores portrait orientation when the app resumes from full-screen playback.
 */
using UnityEngine;
using UnityEngine.UI;

public class IndieVideoListController : MonoBehaviour
{
    public UIPanelVideoList m_VideoList;
    public RectTransform m_NoVideoHint;

	// Use this for initialization
	void Start ()
	{
	    if (m_VideoList != null)
	    {
	        // RefreshList runs first so that videoCount reflects the refreshed list.
	        m_VideoList.RefreshList();
	        if (m_NoVideoHint != null)
	        {
	            if (m_VideoList.videoCount > 0)
	            {
	                m_NoVideoHint.gameObject.SetActive(false);
	            }
	            else
	            {
                    m_NoVideoHint.gameObject.SetActive(true);
	            }
	        }
	    }
	}

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            GlobalVideoPlayerHelper.RestoreOrientation();
        }
    }
}
