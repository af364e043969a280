using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

/// <summary>
/// Shows a network video full screen: it hides the list canvas, can pause Vuforia tracking while
/// playing, and restores both in quitPlayMode.
/// </summary>
public class UnityVideoPlayerManager:MonoBehaviour
{
	public DisplayOrientation m_IndieOritantionControl;
	private bool m_IsInIndieOrientationControl = false;

	public VideoPlayer m_UnityVideoPlayer;
	
	public AudioSource m_AudioSource;
	
	[Header("Canvas Set")]
	public Canvas m_VideoListCanvas; // the canavs of page videolist/page news
	public Canvas m_VideoPlayCanvas;
	public CanvasScaler m_CanvasScaler;
	
	[Header("UI Sets")]
	public RectTransform m_VideoTextureRect;
	public RawImage m_VideoRawImage;
	public UnityVideoPlayerUISet m_PortraitUISet;
	public UnityVideoPlayerUISet m_LandscapeUISet;
	
	[Header("UI Sets")]
	public GameObject mOverlayMask;
	
	[Header("Playback Limit")]
	public float m_MinPlayback = 0.1f;
	public float m_MaxPlayback = 2.0f;


	protected bool mNeedRestoreAR;
	
	private ScreenOrientation m_CurrentVideoPlayerOrientation;
	private ScreenOrientation m_LandscapePreciseOritation = ScreenOrientation.LandscapeLeft;
	private float m_CurrentVideoAspect = 1.0f;
	private RenderTexture m_TemporaryTexture;

	/// <summary>
	/// Set on each new video so that Update fills in the total time once, on the first frame while
	/// playing, when frameCount and frameRate are known.
	/// </summary>
	private bool m_WaitToUpdateTotalTime;
	
	/// <summary>
	/// m_PlaybackSpeedCounts must match this array's length. Index 1 is 1x, so playback starts at
	/// normal speed.
	/// </summary>
	private float[] m_PlayBackSpeedChoice = new float[] { 0.5f, 1, 2, 4};
	private int m_CurrentIndex = 1;
	private int m_PlaybackSpeedCounts = 4;
	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
		if (m_UnityVideoPlayer)
		{
			m_UnityVideoPlayer.loopPointReached += this.VideoEndReached;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// The time bar takes a 0..1 fraction. For example, frame 150 of 300 gives 0.5, and at 30
		// fps the current time shows 5 s.
		if (m_UnityVideoPlayer && m_UnityVideoPlayer.url != null && m_UnityVideoPlayer.isPlaying)
		{
			m_PortraitUISet.setTimeBar((float)m_UnityVideoPlayer.frame/(float)m_UnityVideoPlayer.frameCount);			
			m_LandscapeUISet.setTimeBar((float)m_UnityVideoPlayer.frame/(float)m_UnityVideoPlayer.frameCount);
			
			if (m_WaitToUpdateTotalTime)
			{
				m_WaitToUpdateTotalTime = false;				
				m_PortraitUISet.setTotalTime((int)((float)m_UnityVideoPlayer.frameCount/m_UnityVideoPlayer.frameRate));
				m_LandscapeUISet.setTotalTime((int)((float)m_UnityVideoPlayer.frameCount/m_UnityVideoPlayer.frameRate));
			}
			
			m_PortraitUISet.setCurrentTime((int)((float)m_UnityVideoPlayer.frame/m_UnityVideoPlayer.frameRate));	
			m_LandscapeUISet.setCurrentTime((int)((float)m_UnityVideoPlayer.frame/m_UnityVideoPlayer.frameRate));
		}
	}

	/// <summary>
	/// play current unity videoplayer with args
	/// </summary>
	/// <param name="path"> path/url to be playing</param>
	/// <param name="aspect"> the aspect, used to get width and height</param>
	/// <param name="processAR">  control the display of AR if VS is enabled ,like VS module</param>
	public void doPlayVideo(string path, ScreenOrientation orientation, float aspect, bool processAR, bool useIndieOrientationControl)
	{
		if (m_UnityVideoPlayer)
		{
			if (useIndieOrientationControl)
			{
				m_IsInIndieOrientationControl = true;
				m_IndieOritantionControl.enabled = true;

			}
			// Cleared in quitPlayMode. The Escape handler only acts while this is true.
			GlobalVideoPlayerHelper.IsInUnityVideoPlaying = true;

			if (processAR)
			{
				if (mOverlayMask)
				{
					mOverlayMask.SetActive(true);	
				}
				// Records that AR was turned off here, so quitPlayMode restores it only in that
				// case.
				mNeedRestoreAR = true;
				DisableVuforia();
			}

			if (m_VideoListCanvas)
			{
				m_VideoListCanvas.enabled = false;
			}
			
			// Width is fixed at 1024 and height follows the aspect, e.g. 16:9 gives 576.
			// targetTexture must already be assigned, and aspect must be non-zero.
			int height = (int)(1024.0f/aspect);
			if (m_UnityVideoPlayer.targetTexture.height != height)
			{
				RenderTexture rt = RenderTexture.GetTemporary(1024, height);
				// The previous video's temporary texture is given back; the inspector's one is kept.
				if (m_TemporaryTexture != null)
				{
					RenderTexture.ReleaseTemporary(m_TemporaryTexture);
				}
				m_TemporaryTexture = rt;
				m_UnityVideoPlayer.targetTexture = rt;
				m_VideoRawImage.texture = rt;
			}

			m_CurrentVideoPlayerOrientation = orientation;
			if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
			{
				// Remembers the last landscape side so togglePlayOrientation can return to it.
				m_LandscapePreciseOritation = orientation;
			}
			m_CurrentVideoAspect = aspect;
			updateVideoRect();

			m_VideoPlayCanvas.enabled = true;
				
			// Times show 0 until Update reads the real length.
			m_WaitToUpdateTotalTime = true;
			m_PortraitUISet.setTotalTime(0);
			m_PortraitUISet.setCurrentTime(0);
			m_LandscapeUISet.setTotalTime(0);
			m_LandscapeUISet.setCurrentTime(0);
			m_UnityVideoPlayer.url = path;
			m_UnityVideoPlayer.Play();
		}
	}

	/// <summary>
	/// change playback frame to percent
	/// </summary>
	/// <param name="percent"> 0.0f~1.0f</param>
	public void forceAnchorToPlayPosition(float percent)
	{
		// No clamping: percent is expected in 0..1.
		m_UnityVideoPlayer.frame = (long)(m_UnityVideoPlayer.frameCount * percent);
	}

	/// <summary>
	/// update the rect and rotation of video content
	/// </summary>
	private void updateVideoRect()
	{
		// Portrait fills the reference width. Landscape uses the reference height as the video
		// width, since the rect is turned by ±90 degrees. For example, width 750 at 16:9 gives
		// height 421.875.
		Vector2 cr = m_CanvasScaler.referenceResolution; 
		if (m_CurrentVideoPlayerOrientation == ScreenOrientation.Portrait)
		{
			Vector2 vr = m_VideoTextureRect.sizeDelta;
			vr.x = cr.x;
			vr.y = cr.x/m_CurrentVideoAspect;
			m_CanvasScaler.matchWidthOrHeight = 0;
			m_VideoTextureRect.sizeDelta = vr;
			m_VideoTextureRect.eulerAngles = Vector3.zero;
			m_PortraitUISet.gameObject.SetActive(true);
			m_LandscapeUISet.gameObject.SetActive(false);
		}
		else if (m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeLeft || m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeRight)
		{
			Vector2 vr = m_VideoTextureRect.sizeDelta;
			vr.x = cr.y;
			vr.y = cr.y/m_CurrentVideoAspect;
			m_VideoTextureRect.sizeDelta = vr;

			if (m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeRight)
			{
				m_VideoTextureRect.eulerAngles = new Vector3(0,0,90);
			}
			else
			{
				m_VideoTextureRect.eulerAngles = new Vector3(0,0,-90);
			}
			m_CanvasScaler.matchWidthOrHeight = 1;
			m_PortraitUISet.gameObject.SetActive(false);
			
			m_LandscapeUISet.gameObject.SetActive(true);
			m_LandscapeUISet.setToAlign(m_CurrentVideoPlayerOrientation);
		}
	}

	/// <summary>
	/// re-enable the display of AR
	/// </summary>
	protected void EnableVuforia ()
	{
		// enable vuforia rendering:
		TrackableBehaviour[] trackableBehaviours = FindObjectsOfType<TrackableBehaviour>();

		// FindObjectsOfType returns only active objects, so inactive trackables keep their state.
		foreach (TrackableBehaviour tb in trackableBehaviours)
		{
			tb.enabled = true;
		} 
		
		CameraDevice.Instance.Start();
		VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);
	}
	
	/// <summary>
	/// try disable the display of AR
	/// </summary>
	protected void DisableVuforia ()
	{
		// Disable AR
		TrackableBehaviour[] trackableBehaviours = FindObjectsOfType<TrackableBehaviour>();
		foreach (TrackableBehaviour tb in trackableBehaviours)
		{
			tb.enabled = false;
		} 
		
		CameraDevice.Instance.Stop();
		VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
	}

	/// <summary>
	/// set the current playframe
	/// </summary>
	/// <param name="percent"> the percent of total frames, 0.0f~1.0f 0%~100%</param>
	public void setPlayFrame(float percent)
	{
		if (m_UnityVideoPlayer && m_UnityVideoPlayer.canSetTime)
		{
			// Seeks only while a slider is held down, so time-bar updates made from Update do not
			// seek the video.
			if (m_PortraitUISet.isInSelectedState || m_LandscapeUISet.isInSelectedState)
			{
				m_UnityVideoPlayer.frame = (long)(m_UnityVideoPlayer.frameCount * percent);
			}
		}
		else
		{
			Debug.LogWarning("Cannot set play frames");
		}
	}

	/// <summary>
	/// switch play/pause
	/// </summary>
	public void togglePlayState()
	{
		if (m_UnityVideoPlayer.isPlaying)
		{
			m_UnityVideoPlayer.Pause();
			m_PortraitUISet.setPlayState(false);
			m_LandscapeUISet.setPlayState(false);

		}
		else
		{
			m_UnityVideoPlayer.Play();
			m_PortraitUISet.setPlayState(true);
			m_LandscapeUISet.setPlayState(true);
		}
	}

	/// <summary>
	/// set the play back speed
	/// </summary>
	/// <returns>false if failed</returns>
	public bool setPlaySpeed(float speed)
	{
		if (m_UnityVideoPlayer && m_UnityVideoPlayer.canSetPlaybackSpeed)
		{
			// Every requested speed, including the speed-cycle choices, is limited to
			// m_MinPlayback..m_MaxPlayback.
			speed = Mathf.Clamp(speed, m_MinPlayback, m_MaxPlayback);
			m_UnityVideoPlayer.playbackSpeed = speed;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 标准1倍速
	/// </summary>
	public void setNormalSpeed()
	{
		// UI and mute change only if the player accepted the speed.
		if (setPlaySpeed(1.0f))
		{
			m_PortraitUISet.setNormalSpeed();
			m_LandscapeUISet.setNormalSpeed();
			m_AudioSource.mute = false;
		}
	}

	/// <summary>
	/// 高速模式2倍速
	/// </summary>
	public void set2xHighSpeed()
	{
		if (setPlaySpeed(2.0f))
		{
			m_PortraitUISet.set2xHighSpeed();
			m_LandscapeUISet.set2xHighSpeed();
			m_AudioSource.mute = true;
		}
	}

	/// <summary>
	/// 视频播放结束
	/// </summary>
	/// <param name="src"></param>
	private void VideoEndReached(VideoPlayer src)
	{
		// Called from loopPointReached: the player has already finished, so quitPlayMode skips
		// Stop.
		quitPlayMode(false);
	}
	
	/// <summary>
	/// 退出播放模式，恢复AR/VS状态
	/// </summary>
	public void quitPlayMode(bool manualStop = true)
	{
		if (manualStop)
		{
			m_UnityVideoPlayer.Stop();
		}
		
		if (m_VideoListCanvas)
		{
			m_VideoListCanvas.enabled = true;
		}

		m_VideoPlayCanvas.enabled = false;
		
		if (m_IsInIndieOrientationControl)
		{
			m_IsInIndieOrientationControl = false;
			m_IndieOritantionControl.enabled = false;
		}
		
		// The flag is cleared first, so a second quit does not restart the camera again.
		if (mNeedRestoreAR)
		{
			mNeedRestoreAR = false;
			EnableVuforia();
			if (mOverlayMask)
			{
				mOverlayMask.SetActive(false);
			}

		}

		GlobalVideoPlayerHelper.IsInUnityVideoPlaying = false;

	}
	
	/// <summary>
	/// toggle the display orientation
	/// </summary>
	public void togglePlayOrientation()
	{
		// Orientations other than portrait and the two landscapes stay as they are, but the rect
		// is still refreshed.
		if (m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeLeft || m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeRight)
		{
			m_CurrentVideoPlayerOrientation = ScreenOrientation.Portrait;
		}
		else if (m_CurrentVideoPlayerOrientation == ScreenOrientation.Portrait)
		{
			m_CurrentVideoPlayerOrientation = m_LandscapePreciseOritation;
		}
		updateVideoRect();
	}

	void LateUpdate()
	{
		// Escape (the Android back key) leaves play mode only while a video is playing. This runs
		// after every Update, so the scene's own back handlers still see the video playing.
		if (Input.GetKeyDown (KeyCode.Escape) && GlobalVideoPlayerHelper.IsInUnityVideoPlaying) {

			quitPlayMode(true);

		}
	}

	/// <summary>
	/// make sure the UIBar is visible.
	/// </summary>
	public void resetUIBarShow()
	{
		if (m_CurrentVideoPlayerOrientation == ScreenOrientation.Portrait)
		{
			m_PortraitUISet.OnEnable();
			m_PortraitUISet.gameObject.SetActive(true);
		}
		else if (m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeLeft || m_CurrentVideoPlayerOrientation == ScreenOrientation.LandscapeRight)
		{
			m_LandscapeUISet.OnEnable();
			m_LandscapeUISet.gameObject.SetActive(true);           
		}
	}
	
	/// <summary>
	/// 切换播放速率
	/// </summary>
	public void switchPlaybackSpeed()
	{
		// Cycles 0.5 → 1 → 2 → 4 → 0.5.
		m_CurrentIndex = (m_CurrentIndex + 1) % m_PlaybackSpeedCounts;
		float speed = m_PlayBackSpeedChoice [m_CurrentIndex];
		if (setPlaySpeed(speed))
		{
			// Sound plays only at 1x. An exact comparison works here because the speed comes
			// straight from the array.
			m_AudioSource.mute = speed == 1.0f ? false : true;
		}
		// The speed labels advance even if the player refused the speed.
		m_LandscapeUISet.switchPlaybackSpeed(m_CurrentIndex);
		m_PortraitUISet.switchPlaybackSpeed(m_CurrentIndex);
	}
}
