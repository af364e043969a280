/*
 * Bridges Unity scenes with the native host app. Scenes report completion through
 * SetUnitySceneFinish, and when this scene starts it hands control back to native: it opens the
 * campaign entrance page with the session credentials after the main scene, or asks native to show
 * up after any other scene. FixedUpdate then polls the platform for a quit request or a scene to
 * load, and after a resume a delayed check loads the main scene. Loads run one at a time through a
 * coroutine that drives the loading bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class NativeInteractive : MonoBehaviour
{
    public enum InnerSceneType
    {
        None,
        Login,
        QA_Game,
        AR_SCAN,
        Plant_Recog,
        Video_List_View,
        MainScene
    }

    public enum NativeSceneType
    {
        None,
        CampaignEntrance,
        QR_Scan,
        CampaignMap
    }

    /// <summary>
    /// Campaign index passed to the native entrance page; it is static, so it survives scene loads.
    /// </summary>
    public static int CampaignIndexForNative = 0;

    [Header("UI Set")]
    public GameObject m_LoadingGroup;
    public UnityEngine.UI.Slider m_LoadingBar;
    public UnityEngine.UI.Text m_LoadingText;

    private string AsyncSceneName = string.Empty;

    private static bool readyToQuit = false;
    private static QAGameResult lastQAGameResult = null;
    private static InnerSceneType PrevFinishedScene = InnerSceneType.None;
    private static bool waitToQuitApplication = false;
    /// <summary>
    /// Only one finished scene is held: a second report made before Start consumes the first
    /// overwrites it and logs a warning.
    /// </summary>
    public static void SetUnitySceneFinish(InnerSceneType currentScene)
    {
        if (PrevFinishedScene != InnerSceneType.None)
        {
            Debug.LogWarning("Warning - Prev Scene is not processed:" + PrevFinishedScene + ". The new scene is:" + currentScene);
        }
        PrevFinishedScene = currentScene;
    }
    /// <summary>
    /// A null result only clears the stored value, and nothing is sent to the platform.
    /// </summary>
    public static void SetQAGameResultAndQuit(QAGameResult result)
    {
        lastQAGameResult = result;
        // doze set quit to platform
        if (lastQAGameResult != null)
        {
            PlatformHelper.SetQAGameResult(result.campaignIndex, result.questionIndex, result.score, result.no_retract);
        }
    }

    private static void CallNativeShowUp(InnerSceneType fromSceneType)
    {
        Debug.LogWarning("CallNativeShowUp in Entrance Scene,from:" + fromSceneType.ToString());
        PlatformHelper.CallNativeShowUp((int)fromSceneType);
    }

    // Use this for initialization
    void Start()
    {
        // m_LoadingGroup must be assigned in the inspector because it is used without a null
        // check.
        this.m_LoadingGroup.SetActive(false);

        if (PrevFinishedScene == InnerSceneType.MainScene)
        {
            // The stored scene is cleared before calling native so that the hand-off happens once
            // per finished scene.
            PrevFinishedScene = InnerSceneType.None;
            LoginResult result = StickmenNetwork.Instance.loginResult;
            string sessionId = result.sessionId;
            string CSRF = result.csrftoken;
            
            PlatformHelper.CallTransToNavitePage((int)NativeSceneType.CampaignEntrance, CampaignIndexForNative, sessionId, CSRF);
        }
        else if (PrevFinishedScene != InnerSceneType.None)
        {
            InnerSceneType sceneCache = PrevFinishedScene;
            PrevFinishedScene = InnerSceneType.None;
            CallNativeShowUp(sceneCache);         
        }
    }

    void FixedUpdate()
    {
        // Polled every physics step, and a quit request takes priority over any scene load.
        waitToQuitApplication = PlatformHelper.NeedQuitApplication();
        if (waitToQuitApplication)
        {
            Application.Quit();
            return;
        }

        if (readyToQuit)
        {
            readyToQuit = false;
            return;
        }

        string nextSceneName = PlatformHelper.GetNextSceneName();
        if (!string.IsNullOrEmpty(nextSceneName))
        {
            this.triggerLoadScene(nextSceneName);
        }
        else if (NeedCheckUnityState)
        {
            this.triggerLoadScene(GlobalSettings.UNITY_MAIN_SCENE);
            NeedCheckUnityState = false;
        }
    }

    /// <summary>
    /// Set by the delayed CheckUnityScene after a resume; FixedUpdate consumes it to load the main
    /// scene when the platform names no other scene.
    /// </summary>
    private static bool NeedCheckUnityState = false;
    private void CheckUnityScene()
    {
        NeedCheckUnityState = true;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        NeedCheckUnityState = false;
        if (!pauseStatus)
        {
            // not auto launch immediately
            Invoke("CheckUnityScene", 1f);
        }
    }

    private void triggerLoadScene(string sceneName)
    {
        // A non-empty name marks a load in progress, so further requests are dropped until that
        // load finishes.
        if (AsyncSceneName.Length > 0)
        {
            return;
        }

        AsyncSceneName = sceneName;
        this.m_LoadingGroup.SetActive(true);
        StartCoroutine(asyncLoadScene());
    }

    private IEnumerator asyncLoadScene()
    {
        AsyncOperation asyncLoadingProgress = SceneManager.LoadSceneAsync(AsyncSceneName);
        while (!asyncLoadingProgress.isDone)
        {
            m_LoadingBar.value = asyncLoadingProgress.progress;
            if (m_LoadingText != null)
            {
                // Progress runs from 0 to 1, so a progress of 0.5 shows as 50%.
                int percent = (int)(asyncLoadingProgress.progress * 100);
                m_LoadingText.text = percent + "%";
            }

            yield return null;
        }

        AsyncSceneName = string.Empty;
    }
}
