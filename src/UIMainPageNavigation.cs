/*
 * Moves from the main page to the AR scan, plant recognition or offline video scene by loading it
 * asynchronously in a coroutine while a slider shows progress. QR scan and the Escape key are
 * passed to platform code. AsyncSceneName also serves as a busy flag: navigation starts only while
 * it is empty, and the coroutine empties it when done. With m_ClampLoading on, the bar follows an
 * accelerating timer capped by real progress, and scene activation waits until the bar passes
 * progress above 0.8 or twice the minimum time has accumulated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class UIMainPageNavigation : MonoBehaviour 
{
    #region Configurable Field
    public string arScanSceneName;
    public string plantRecogScaneName;
    public string offlineVideoSceneName;

    [Header("UI Loading Set")]
    public GameObject m_LoadingOverLay;
    public Slider m_LoadingBar;
    /// <summary>
    /// Divisor for the timed progress. Activation is forced once accumulated time passes twice this
    /// value.
    /// </summary>
    public float m_ClampedMinLoadingTime = 3.0f;
    public bool m_ClampLoading = false;
    #endregion

    private float m_AccumedLoadingTime = 0;
    private float m_ClampedLoadingProgress = 0;

    /// <summary>
    /// Scales how fast time accumulates. It shrinks by a factor of 0.8 on each frame where real
    /// progress gains less than 0.01.
    /// </summary>
    private float m_MultiplySpeed = 1.0f;

    private string AsyncSceneName = string.Empty;

    #region AR Scan
    public void navToARScan()
    {
        m_LoadingOverLay.SetActive(true);
        m_LoadingBar.value = 0;

        if(AsyncSceneName.Length == 0)
        {
            AsyncSceneName = arScanSceneName;
            StartCoroutine(asyncLoadScene());
        }
    }
    #endregion

    #region QR Scan
    /// <summary>
    /// PC版本一般不用跳转到原生页面
    /// </summary>
    public void navToQRScan()
    {
        PlatformHelper.CallTransToNavitePage((int)NativeInteractive.NativeSceneType.QR_Scan, 0, string.Empty, string.Empty);
    }
    #endregion

    #region Campaign
    /// <summary>
    /// Deprecated func.
    /// </summary>
    public void navToCampaignEntrance()
    {
    }
    #endregion

    #region PlantReggnize
    public void navToPlantRecognize()
    {
        m_LoadingOverLay.SetActive(true);
        m_LoadingBar.value = 0;

        if(AsyncSceneName.Length == 0)
        {
            AsyncSceneName = plantRecogScaneName;
            StartCoroutine(asyncLoadScene());
        }
    }
    #endregion

    #region Offline Video
    /// <summary>
    /// Unlike the other two scenes, this does not show the overlay or reset the bar.
    /// </summary>
    public void navToOfflineVideo()
    {
        if(AsyncSceneName.Length == 0)
        {
            AsyncSceneName = offlineVideoSceneName;
            StartCoroutine(asyncLoadScene());
        }
    }
    #endregion

    #region Return KeyCode
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            PlatformHelper.PressBackOnMainPage();
        }
    }
    #endregion

    #region Mono Life Cycle
    void Start ()
    {
        AchievementManager.Instance.UpdateProgress();
    }

    #endregion

    #region Routine
    /// <summary>
    /// Accumulated time grows each frame and is added again as a fraction of the minimum time, so
    /// timed progress speeds up. With a minimum of 3 and frames of 1/60 s, the first frame adds
    /// about 0.0056 and the second about 0.011.
    /// </summary>
    private IEnumerator asyncLoadScene()
    {
        m_AccumedLoadingTime = 0;
        m_ClampedLoadingProgress = 0;
        m_InLoading = true;
        m_MultiplySpeed = 1;
        m_PrevAsyncLoadingProcess = 0;

        AsyncOperation asyncLoadingProgress = SceneManager.LoadSceneAsync(AsyncSceneName);
        // While activation is held, Unity keeps async load progress at or below 0.9, which is why
        // the bar divides by 0.9.
        asyncLoadingProgress.allowSceneActivation = false;

        if(m_ClampLoading)
        {
            while(m_ClampedLoadingProgress < 1.0f)
            {
                // Stalled frames slow the timer quickly: five stalls in a row leave the speed at
                // about 0.33.
                if(asyncLoadingProgress.progress - m_PrevAsyncLoadingProcess < 0.01f)
                {
                    m_MultiplySpeed *= 0.8f;
                }

                m_AccumedLoadingTime += m_MultiplySpeed * Time.deltaTime;

                m_ClampedLoadingProgress += m_AccumedLoadingTime / m_ClampedMinLoadingTime;
                m_ClampedLoadingProgress = Mathf.Min(1, m_ClampedLoadingProgress);

                // Activation is allowed when the timed value overtakes a load already past 0.8, or
                // when the time limit runs out, whichever comes first.
                if(m_ClampedLoadingProgress > asyncLoadingProgress.progress && asyncLoadingProgress.progress > 0.8f
                    || m_AccumedLoadingTime > m_ClampedMinLoadingTime * 2.0f)
                {
                    asyncLoadingProgress.allowSceneActivation = true;
                }

                m_PrevAsyncLoadingProcess = asyncLoadingProgress.progress;
                // Capping at real progress stops the bar from running ahead of the load. Dividing
                // by 0.9 turns the held 0.9 into a full bar.
                m_ClampedLoadingProgress = Mathf.Min(asyncLoadingProgress.progress, m_ClampedLoadingProgress);
                m_LoadingBar.value = Mathf.Clamp01(m_ClampedLoadingProgress / 0.9f);
                
                yield return null;
            }
        }
        else
        {
            asyncLoadingProgress.allowSceneActivation = true;
            while (!asyncLoadingProgress.isDone)
            {
                m_LoadingBar.value = asyncLoadingProgress.progress;
                yield return null;
            }
        }

        // Emptying the name allows navigation again.
        AsyncSceneName = string.Empty;
        m_InLoading = false;
    }

    private bool m_InLoading = false;
    private float m_PrevAsyncLoadingProcess = 0;
    #endregion
}
