/*
 * Drives the AR scan scene. Start defers loading the school's tracking dataset; every Update then
 * attaches handlers and a video prefab to trackables whose names match scan items, toggles the
 * hint and send button by how many trackables are tracked, and runs the comment-area highlight
 * countdown. Sending a comment posts it for the first tracked target and mirrors it locally on
 * success. Switching to the local video page turns AR tracking and the camera off, and switching
 * back turns them on after a delay. The back key routes between these pages and logout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

///  StickmenGameController 负责 Game 场景下 UI 的设置
public class StickmenGameController : MonoBehaviour {

    #region public properties
    /// <summary>
    /// Read-only view of the comment toggle state, which only OnToogleBarrage changes.
    /// </summary>
    public bool barrageEnabled { get { return m_IsBarrageEnabled; } }
    #endregion

    #region inspectable stuffs
    [Header("UI")]
    public RectTransform	 m_FullScreenBlack;
    public RectTransform     m_ScanPage;
    public RectTransform	  m_LocalVideoPage;
    public RectTransform     m_QuitConfirmPage;
    public Button    m_BarrageBtn;
    public Sprite    m_BarrageEnabledSprite;
    public Sprite	m_BarrageDisabledSprite;
    public Text      m_HintText;
    public Button    m_SendBarrageBtn;
    public InputField  m_SendBarrageInputField;

    [Header("UI - Barrage Area")]
    public CanvasGroup m_BarrageCanvas;
    /// <summary>
    /// This flag and the remaining time form a countdown: setBarrageLastingHighlight arms it, and
    /// Update decrements it and dims the area when it passes below zero.
    /// </summary>
    private bool m_IsBarrageInHighLight =false;
    private float m_TimeRemainInHightLight;
    public float m_BarrageHightlightLastingTime = 5;
    public UITextAutoHide m_BarrageHint;
    public RectTransform m_ObtainImageBtn;

    [Header("UI-Video")]
    public UIPanelVideoList  m_VideoList;
    public RectTransform     m_NoVideoHint;

    [Header("Prefabs")]
    public GameObject m_ARVideoPrefab;
    public GameObject m_BarragePrefab;

    [Header("Paramters")]
    public string m_LoadingVideo = string.Empty;

    /// <summary>
    /// Gates ConfigTrackable so matched trackables are set up once per loaded dataset;
    /// LoadVuforiaDataset clears it after a successful load.
    /// </summary>
    private bool m_IsTrackableConfigged = false;
    private bool m_IsBarrageEnabled = true;
    /// <summary>
    /// Decides what the back key does: true returns to the scan page, false goes to logout.
    /// </summary>
    private bool m_IsInLocalPage = false;
    private string m_ImageWebSite = string.Empty;

    [Header("Device Orientation")]
    public DisplayOrientation m_OrientationControl;

    public UnityVideoPlayerManager m_CustomPlayer;
    #endregion

    #region unity inner functions
    /// <summary>
    /// Reports a scan event keyed by the logged-in school, so school id 12 sends the value S_12.
    /// The network singleton and its loginResult must already exist here because they are
    /// dereferenced without checks.
    /// </summary>
    void Awake() {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        int schoolId = StickmenNetwork.Instance.loginResult.schoolId;
        properties.Add(StickmenTalkingDataUtils.CustomEvent.AR_Scan.ToString(), ("S_" + schoolId));
        TalkingDataGA.OnEvent("AR_Scan", properties);
    }

	void Start () {
        // Invoke resolves the method by its name string, so renaming LoadVuforiaDataset requires
        // changing this string too.
        Invoke("LoadVuforiaDataset", 0.05f);
        m_ObtainImageBtn.gameObject.SetActive(false);
    }

    public void DisplayLoadingVideo()
    {

    }

    public void HideFullScreenBlack()
    {
        m_FullScreenBlack.gameObject.SetActive(false);
    }
    /// <summary>
    /// Counterpart of DisableVuforia. It re-enables every TrackableBehaviour found in the scene and
    /// restarts the camera, and OnSwitchToScanPage invokes it by name after a delay.
    /// </summary>
    public void EnableVuforia()
    {
        TrackableBehaviour[] trackables = GameObject.FindObjectsOfType<TrackableBehaviour>();
        foreach(TrackableBehaviour trackable in trackables)
        {
            trackable.enabled = true;
        }
        CameraDevice.Instance.Start();
    }

    public void DisableVuforia()
    {
        TrackableBehaviour[] trackables = GameObject.FindObjectsOfType<TrackableBehaviour>();
        for (int i = 0; i < trackables.Length; i++)
        {
            trackables[i].enabled = false;
        }
        CameraDevice.Instance.Stop();
    }

    void Update() {
        // detect whether to return to main main page
        if (Input.GetKeyDown(KeyCode.Escape)) // back button pressed
        {
            // While a Unity video is playing, the back key is ignored here.
            if (GlobalVideoPlayerHelper.IsInUnityVideoPlaying)
            {
                return;
            }
            else if (m_IsInLocalPage)
            {
                OnSwitchToScanPage();
            }
            else
            {
                OnLogout();
            }
        }

        // Runs every frame but does its work once, and again after the dataset loads; it waits
        // until the state manager actually reports trackables.
        ConfigTrackable();

        // Reads the tracked set each frame; with none tracked, the scan hint shows and sending is
        // disabled, so OnSendBarrage is normally reached only while something is tracked.
        IEnumerable<TrackableBehaviour> activeTrackables = TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours();
        if (activeTrackables.Count() > 0)
        {
            m_HintText.gameObject.SetActive(false);
            m_SendBarrageBtn.interactable = true;
        } else
        {
            m_HintText.gameObject.SetActive(true);
            m_SendBarrageBtn.interactable = false;
        }

        if(m_IsBarrageInHighLight)
        {
            // Counts down with the frame time because this runs in Update; when it expires the
            // comment area dims to half opacity.
            m_TimeRemainInHightLight -= Time.deltaTime;
            if(m_TimeRemainInHightLight < 0)
            {
                m_BarrageCanvas.alpha = 0.5f;
                m_IsBarrageInHighLight = false;
            }
        }
    }
    #endregion

    public void OnLogout() {
        // Three exits in priority order: users with the extra permission on builds with the Unity
        // main page go to the main scene; phase-one builds show the quit confirmation; all others
        // tell the native side this scene finished and load the transition scene.
        if (GlobalSettings.UNITY_MAIN_PAGE && StickmenNetwork.Instance.loginResult.otherPermission)
        {
            SceneManager.LoadScene(GlobalSettings.UNITY_MAIN_SCENE);
        }
        else if (GlobalSettings.STICKMEN_PHASE_1)
        {
            // 跳转回到登陆界面
            m_QuitConfirmPage.gameObject.SetActive(true);
        }
        else
        {
            NativeInteractive.SetUnitySceneFinish(NativeInteractive.InnerSceneType.AR_SCAN);
            SceneManager.LoadScene(GlobalSettings.UNITY_TRANSITION_SCENE);
        }
    }

    /// <summary>
    /// Logs the user out on the network side before the login scene loads. The null check covers
    /// running this scene directly in the editor without the login flow.
    /// </summary>
    public void OnConfirmLogout() {
        // Production code
        if (StickmenNetwork.Instance == null)
        {
            Debug.Log("编辑器中，只能从登录界面进入时，才能退出");
            return;
        }
        StickmenNetwork.Instance.UserLogout();
        SceneManager.LoadScene(GlobalSettings.UNITY_LOGIN_SCENE);
    }

    public void OnCancelLogout() {
        m_QuitConfirmPage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Either direction clears all comments currently on screen, then brings the comment area to
    /// full opacity for the lasting time.
    /// </summary>
    public void OnToogleBarrage() {
        m_IsBarrageEnabled = !m_IsBarrageEnabled;
        if(m_IsBarrageEnabled)
        {
            m_BarrageBtn.GetComponent<Image>().sprite = m_BarrageEnabledSprite;
        } else
        {
            m_BarrageBtn.GetComponent<Image>().sprite = m_BarrageDisabledSprite;
        }

        BarrageBehaviour.DestroyAllBarrages();

        setBarrageLastingHighlight();
    }

    /// <summary>
    /// Shows the comment area at full opacity for m_BarrageHightlightLastingTime seconds before
    /// Update dims it again.
    /// </summary>
    public void setBarrageLastingHighlight()
    {
        m_IsBarrageInHighLight = true;
        m_TimeRemainInHightLight = m_BarrageHightlightLastingTime;
        m_BarrageCanvas.alpha = 1;
    }

    public void OnSendBarrage()
    {
        // 如果里面文字不为空
        if(m_SendBarrageInputField.text.Length > 0)
        {
            IEnumerable<TrackableBehaviour> activeTrackables = TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours();
            if (activeTrackables.Count() > 0)
            {
                var items = StickmenNetwork.Instance.scanInfo.items;
                foreach (TrackableBehaviour tb in activeTrackables)
                {
                    foreach (ScanInfo.ScanInfoItem item in items)
                    {
                        if (tb.TrackableName == item.arName)
                        {
                            //下面为发送的文字   
                            string sentText = m_SendBarrageInputField.text;
                            StickmenNetwork.Instance.SendBarrage(item.id, sentText, () => {
                                // display barrage
                                // 更新弹幕信息
                                BarrageInfo.BarrageInfoItem bitem = new BarrageInfo.BarrageInfoItem();
                                // The sent text is what gets added locally; text typed in the
                                // meantime stays in the field.
                                bitem.text = sentText;
                                StickmenNetwork.Instance.barrageInfo.items.Add(bitem);
                                if (m_SendBarrageInputField.text == sentText)
                                {
                                    m_SendBarrageInputField.text = string.Empty;
                                }
                                // The success hint is set inside the callback, so it appears only
                                // after the server request completes, not when the button is
                                // pressed.
                                m_BarrageHint.text = Localization.Instance.L(Locs.L_BARRAGE_HINT_SUCCESS);

                                setBarrageLastingHighlight();

                                // Overrides the remaining time that setBarrageLastingHighlight
                                // just set, so after a successful send the area stays bright for
                                // about one second instead of the full lasting time.
                                m_TimeRemainInHightLight =1;
                            });
                            break;
                        }
                    }
                    break;
                }
            }
        } else
        {
            //弹框提示：您发的弹幕未空
            setBarrageLastingHighlight();
            m_BarrageHint.text = Localization.Instance.L(Locs.L_BARRAGE_HINT_NOT_NULL);
        }

    }
	
    public void OnSwitchToLocalVideoPage()
    {
        // The page animation and no-video hint are optional; the list is refreshed first so
        // videoCount reflects the current files, and zero videos shows the hint.
        if (m_LocalVideoPage != null)
        {
            Animator anim = m_LocalVideoPage.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play(ANIM_FADE_IN);
            }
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

        // Orientation control is switched off and AR stopped for the local list, which also makes
        // the back key return to the scan page.
        m_OrientationControl.enabled = false;
        m_IsInLocalPage = true;
        DisableVuforia(); // close ar
    }

    public void OnSwitchToScanPage()
    {
        if (m_LocalVideoPage != null)
        {
            Animator anim = m_LocalVideoPage.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play(ANIM_FADE_OUT);
            }
        }

        m_IsInLocalPage = false;
        m_OrientationControl.enabled = true;
        // Tracking and the camera resume 0.5 seconds later through Invoke by name, while
        // orientation control and the back-key state switch back immediately.
        Invoke("EnableVuforia",0.5f);
    }

    public void ObtainImageFromWeb()
    {
        // Without the config object, the button does nothing.
        if(StickmenNetwork.Instance.iosCheckConfig != null)
        {
            Application.OpenURL(StickmenNetwork.Instance.iosCheckConfig.url);
        }
    }

    public static string GetRealLocalPath(string localPath)
    {
        // Returns the given path unchanged.
        return localPath;
    }

    private const string ANIM_FADE_IN = "FadeIn";
    private const string ANIM_FADE_OUT = "FadeOut";

    void OnApplicationPause(bool pauseStatus)
    {
        // Only on resume, when pauseStatus is false, is the orientation restored.
        if (!pauseStatus)
        {
            GlobalVideoPlayerHelper.RestoreOrientation();
        }
    }

    private void LoadVuforiaDataset() {
        string datFile = (StickmenNetwork.Instance.schoolInfo == null) ? string.Empty : StickmenNetwork.Instance.schoolInfo.datFile;
        string resPath = (StickmenNetwork.Instance.schoolInfo == null) ? string.Empty : StickmenNetwork.Instance.schoolInfo.xmlFile;
        // Loading needs both the dat and xml names; only the xml name is resolved to the local
        // path passed to Load, as an absolute storage path.
        if (!string.IsNullOrEmpty(datFile) && !string.IsNullOrEmpty(resPath))
        {
            string localPath = StickmenNetwork.GetLocalPath(resPath);
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            IEnumerable<DataSet> datasets = tracker.GetDataSets();
            // Every existing dataset is deactivated and the tracker stopped before the new dataset
            // is created and activated, so only the new dataset's targets are tracked.
            foreach (DataSet ds in datasets)
            {
                tracker.DeactivateDataSet(ds);
            }
            tracker.Stop();

            DataSet dataset = tracker.CreateDataSet();
            if (dataset.Load(localPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                Debug.Log("Dataset loaded: " + localPath);
                tracker.ActivateDataSet(dataset);
                // A frame before this load may have configured an earlier dataset's trackables;
                // the next frame configures this one's.
                m_IsTrackableConfigged = false;
            }
            else
            {
                Debug.LogWarning("Dataset failed to load: " + localPath);
            }
            // The tracker restarts whether or not the load succeeded; after a failure, it runs
            // with no active dataset.
            tracker.Start();
        }
    }

    /// <summary>
    /// Runs from Update until it has visited at least one trackable. For each trackable whose name
    /// equals a scan item's arName, it renames the object, adds the tracking-event and turn-off
    /// components, moves it to z -100, and instantiates the video prefab as a child keeping its
    /// local transform. It then copies the video, thumbnail and scan-thumbnail URLs into the
    /// prefab. Duplicate arNames in the scan items would attach these components and a prefab once
    /// per duplicate.
    /// </summary>
    private void ConfigTrackable()
    {
        if (m_IsTrackableConfigged == false)
        {
            // 来循环一下
            IEnumerable<TrackableBehaviour> trackables = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
            var items = StickmenNetwork.Instance.scanInfo.items;
            foreach (TrackableBehaviour tb in trackables)
            {
                foreach (ScanInfo.ScanInfoItem item in items)
                {
                    if(tb.TrackableName == item.arName)
                    {
                        tb.gameObject.name = tb.TrackableName;
                        tb.gameObject.AddComponent<SendMessageTrackableEventHandler>();
                        tb.gameObject.AddComponent<TurnOffBehaviour>();
                        tb.transform.position = new Vector3(0, 0, -100);
                        GameObject videoMountNode = Instantiate(m_ARVideoPrefab, tb.transform, false);

                        VideoNameBehaviour videoNameBehaviour = videoMountNode.GetComponent<VideoNameBehaviour>();
                        videoNameBehaviour.videoUrl = item.videoFile;
                        videoNameBehaviour.thumbUrl = item.thumb;
                        videoNameBehaviour.scanThumbUrl = item.scanThumb;
                    }
                }
                m_IsTrackableConfigged = true;
            }
        }
    }
    
}
