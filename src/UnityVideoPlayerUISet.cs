/*
 * Drives a video player's control overlay: play/pause icon, progress slider, time labels and speed
 * label. It hides itself after m_AutoHideTime seconds without touches; setPlayState, the speed
 * setters, switchPlaybackSpeed and OnEnable restart that countdown.
 */
using UnityEngine;

using UnityEngine.UI;

public class UnityVideoPlayerUISet : MonoBehaviour {

	[Header("PlaySet UI")]
	public UnityVideoPlayerPlayBackSlider m_PlayerSlider;
	public Image m_PlayButtonImage;
	public Sprite m_PlayIcon;
	public Sprite m_PauseIcon;
	public Image m_1xSpeedButton;
	public Image m_2xSpeedButton;
	public Text m_SpeedChanger;
	public Text m_TotalTime;
	public Text m_CurrentTime;

	private float m_LeftTimeToHide = 0;
	[Header("AutoHide")]
	public float m_AutoHideTime = 5f;

	public ScreenOrientation m_Orientation;

	public RectTransform m_SelfTrans;

	public bool isInSelectedState { get { return m_PlayerSlider.isInSelectedState; } }

	string[] m_PlayBackSpeedStr = new string[]{"0.5x", "1x", "2x", "4x"};

	public void setToAlign(ScreenOrientation triggerOrientation)
	{
		// Only an overlay set to LandscapeLeft reacts; it turns 180 degrees for LandscapeRight and
		// stays upright otherwise.
		if (m_Orientation == ScreenOrientation.LandscapeLeft)
		{
			if (triggerOrientation == ScreenOrientation.LandscapeLeft)
			{
				m_SelfTrans.eulerAngles = Vector3.zero;
			}
			else if (triggerOrientation == ScreenOrientation.LandscapeRight)
			{
				m_SelfTrans.eulerAngles = new Vector3(0, 0, 180);
			}
			else
			{
				m_SelfTrans.eulerAngles = Vector3.zero;
			}
		}
	}

	#region Process Movie Update

	public void setTimeBar(float progress)
	{
		// Skipped while the user holds the slider, so playback updates do not fight a drag.
		if (!m_PlayerSlider.isInSelectedState)
		{
			m_PlayerSlider.value = progress;
		}
	}

	public void setPlayState(bool state)
	{
		m_LeftTimeToHide = m_AutoHideTime;
		m_PlayButtonImage.sprite = state ? m_PauseIcon : m_PlayIcon;
	}

	public void setNormalSpeed()
	{
		m_LeftTimeToHide = m_AutoHideTime;
	}

	public void set2xHighSpeed()
	{
		m_LeftTimeToHide = m_AutoHideTime;
	}

	public void setTotalTime(int time)
	{
		// Example: 125 seconds shows 02:05; 6000 seconds shows 100:00, since D2 only pads.
		int min = time / 60;
		int sec = time % 60;
		m_TotalTime.text = string.Format("{0:D2}:{1:D2}", min , sec);
	}

	public void setCurrentTime(int time)
	{
		int min = time / 60;
		int sec = time % 60;
		m_CurrentTime.text = string.Format("{0:D2}:{1:D2}", min , sec);
	}
	#endregion
	
	
	#region Auto Hide

	public void OnEnable()
	{
		m_LeftTimeToHide = m_AutoHideTime;
	}

	// Update is called once per frame
	void Update () {

		// Any touch freezes the countdown; when it runs out, the object deactivates itself and
		// Update stops until it is enabled again.
		if (Input.touchCount == 0)
		{
			m_LeftTimeToHide -= Time.deltaTime;
			if (m_LeftTimeToHide <= 0)
			{
				gameObject.SetActive(false);
			}
		}
	}
	#endregion
	
	public void switchPlaybackSpeed(int index)
	{
		m_LeftTimeToHide = m_AutoHideTime;
		// Indexes 0–3 map to 0.5x, 1x, 2x and 4x; any other index leaves the label unchanged.
		if (index >= 0 && index < m_PlayBackSpeedStr.Length)
		{
			m_SpeedChanger.text = m_PlayBackSpeedStr[index];
		}
	}
}
