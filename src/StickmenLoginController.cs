/*
 * Runs the login screen. Start restores the permission toggle and cached credentials and may log
 * in automatically. A login then walks a chain of callbacks: account, school info, scan info,
 * splash image, dat file and xml file, each started from the previous one's result. The last step
 * fades the splash in and arms a countdown that Update watches. When the countdown ends, Update
 * picks the target scene and starts a coroutine that loads it asynchronously while showing
 * smoothed progress and holding activation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.IO;
using System.Collections;

public class StickmenLoginController : MonoBehaviour {

    #region members
    private const string ANIM_FADE_IN = "FadeIn";
    private const string ANIM_FADE_OUT = "FadeOut";

    [Header("Parameters")]
    public float m_SplashTime = 3f;
    /// <summary>
    /// 客户端核查结束后，异步跳转的目标场景
    /// </summary>
    public string m_WaitForNativeScene = "Entrance";
    public string m_StudentSceneName = "StudentMain";

    [Header("UI")]
    public InputField m_InputFieldUserName;
    public InputField m_InputFieldPassword;
    public Text m_TextHint;
    public RectTransform m_SplashScreen;
    public Sprite m_DefaultSplash;
    public Toggle m_ToggleUserPermission;
    public CanvasScaler m_CanvasScaler;
    public Animator m_SpalshAnimator;
    public string m_MainPage; // iOS视频跳转后回退用 其它是用来跳转的

    [Header("Loading")]
    public bool m_ClampLoading = true;
    public float m_ClampedMinLoadingTime = 3;
    /// <summary>
    /// Splash countdown armed by OnDownloadXmlSuccess; Update acts only on the frame it crosses to
    /// zero or below.
    /// </summary>
    private float m_CurSplashTime;

    // time for hint this loading work will last
    private float m_AccumedLoadingTime;
    // progress clamped for user experience
    private float m_ClampedLoadingProgress;
    /// <summary>
    /// True while asyncLoadScene runs, so Update does not start a second load.
    /// </summary>
    private bool m_InLoading;

    /// <summary>
    /// Speed factor for the displayed progress; it shrinks by 20 percent on each frame where the
    /// real progress rose by less than 0.01.
    /// </summary>
    private float m_MultiplySpeed = 1;
    private float m_PrevAsyncLoadingProcess = 0;

    /// <summary>
    /// Target scene for asyncLoadScene; it stays empty unless one of the flag branches in Update
    /// sets it.
    /// </summary>
    private string AsyncSceneName = string.Empty;
    #endregion

    void Start () {
        // Any stored value other than 0 counts as granted; with no stored value, the toggle starts
        // off.
        m_ToggleUserPermission.isOn = (PlayerPrefs.GetInt("UserPermission", 0) == 0) ? false : true;
        StickmenNetwork.CookieCache cache = StickmenNetwork.Instance.cookieCache;
        if (cache != null)
        {
            m_InputFieldUserName.text = cache.user_name;
            m_InputFieldPassword.text = cache.password;
            // Automatic login needs the global flag plus a non-empty cached name and password.
            if (GlobalSettings.AutoLogin && !string.IsNullOrEmpty(cache.user_name) && !string.IsNullOrEmpty(cache.password))
            {
                OnLogin();
            }
        }
    }

    void Update()
    {
        // Once the countdown passes zero it stays non-positive, so this block fires at most once
        // per arming; if a load is already running at that moment, the trigger is skipped and not
        // retried.
        if(m_CurSplashTime >0)
        {
            m_CurSplashTime -= Time.deltaTime;
            if(m_CurSplashTime <=0)
            {
                if(m_InLoading)
                {
                    return;
                }
                if (GlobalSettings.UNITY_MAIN_PAGE)
                {
                    if (StickmenNetwork.Instance.loginResult != null && StickmenNetwork.Instance.loginResult.otherPermission)
                    {
                        // This branch loads the main page synchronously, so the async loader is not
                        // started.
                        AsyncSceneName = m_MainPage;
                        SceneManager.LoadScene(m_MainPage);
                        return;
                    }
                    else if (GlobalSettings.STICKMEN_PHASE_1)
                    {
                        AsyncSceneName = m_StudentSceneName;
                    }
                }
                else if (GlobalSettings.STICKMEN_PHASE_1)
                {
                    AsyncSceneName = m_StudentSceneName;
                }
                // StartCoroutine by string looks up the method name, which must stay
                // asyncLoadScene.
                StartCoroutine("asyncLoadScene");
            }
        } 
    }

    /// <summary>
    /// User press login button, validate user, and get resource
    /// </summary>
    public void OnLogin() {
        // Checks run in order: permission, then name, then password. An empty name or password
        // also clears the cached login data.
        if (!m_ToggleUserPermission.isOn)
        {
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_USER_PERMISSION);
            return;
        }

        if (string.IsNullOrEmpty(m_InputFieldUserName.text))
        {
            // 清除登录信息
            GlobalSettings.DeleteCookieData();
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_USERNAME);
            return;
        }
        if (string.IsNullOrEmpty(m_InputFieldPassword.text))
        {
            GlobalSettings.DeleteCookieData();
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_PASSWORD);
            return;
        }

        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_PLEASE_WAIT);
        // Success is judged by IsLogin, not by the result object; result.isError only separates
        // network failures from rejected credentials.
        StickmenNetwork.Instance.UserLogin(m_InputFieldUserName.text, m_InputFieldPassword.text, (result) =>
        {
            // handle login result
            if (!StickmenNetwork.Instance.IsLogin())
            {
                OnLoginFailed(result.isError);
            }
            else
            {
                OnLoginSuccess();
            }
        });
    }

    public void OnToggleUserPermission(bool toggled)
    {
        PlayerPrefs.SetInt("UserPermission", (toggled) ? 1 : 0);
    }
    
    void OnLoginFailed(bool isNetworkError)
    {
        // here we display an error info or something like this
        if (isNetworkError)
        {
            // A network failure keeps the cached credentials, so they can be retried.
            LoginFailedWithHint(Locs.L_LOGIN_HINT_SERVER_NA);
        }
        else
        {
            LoginFailedWithHint(Locs.L_LOGIN_HINT_ERROR_CHECK);
            // 如果用户验证错误，情况当前Cookie缓存
            GlobalSettings.DeleteCookieData();
        }
    }

    void OnLoginSuccess()
    {
        // An account that is neither student nor teacher is treated as a school error, and its
        // login result is cleared.
        if (!StickmenNetwork.Instance.loginResult.isStudent && !StickmenNetwork.Instance.loginResult.isTeacher)
        {
            LoginFailedWithHint(Locs.L_LOGIN_HINT_SCHOOL_ERROR);
            return;
        }
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_SUCCESS);
        StickmenNetwork.Instance.GetSchoolInfo(StickmenNetwork.Instance.loginResult.school, (schoolInfo) =>
        {
            if (schoolInfo.isError)
            {
                LoginFailedWithHint(Locs.L_LOGIN_HINT_SCHOOL_ERROR);
            }
            else
            {
                OnGetSchoolInfoSuccess();
            }
        });

        // Achievement config is requested right after the school-info request starts, without
        // waiting for its callback.
        AchievementManager.Instance.UpdateAchievementConfig();
    }

    void OnGetSchoolInfoSuccess()
    {
        StickmenNetwork.Instance.GetScanInfo((scanInfo) =>
        {
            if (scanInfo.isError)
            {
                LoginFailedWithHint(Locs.L_LOGIN_HINT_SCAN_ERROR);
            }
            else
            {
                OnGetScanInfoSuccess();
            }
        });
    }

    void OnGetScanInfoSuccess()
    {
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_DOWNLOAD_SPLASH_SCREEN);
        // here we download splash screen, once success, we change it, we need to download ar file
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.splash, (bSuccess, localPath, www) =>
        {
            // The downloaded texture becomes a sprite with a centred pivot sized to cover the
            // screen. Any failure falls back to the default splash, and both paths continue the
            // chain.
            if (bSuccess && www != null && www.texture != null)
            {
                Texture2D tex = www.texture;
                Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                m_SplashScreen.GetComponent<Image>().sprite = sp;
                SplashSpriteSizeAdapter(tex, m_SplashScreen, m_CanvasScaler);
                OnDownloadSplashSuccess();
            }
            else
            {
                m_SplashScreen.GetComponent<Image>().sprite = m_DefaultSplash;
                OnDownloadSplashSuccess();
            }
        });
    }

    void OnDownloadSplashSuccess()
    {
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_DOWNLOAD_AR_FILE);
        // If the dat download fails, the xml download is skipped and the flow goes straight to the
        // final step.
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.datFile, (bSuccess, localPath, www) => {
            if (bSuccess)
            {
                OnDownloadDatSuccess();
            }
            else
            {
                OnDownloadXmlSuccess();
            }
        });
    }

    void OnDownloadDatSuccess()
    {
        // The xml result does not change the flow; both branches finish the chain.
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.xmlFile, (bSuccess, localPath, www) => {
            if (bSuccess)
            {
                OnDownloadXmlSuccess();
            }
            else
            {
                OnDownloadXmlSuccess();
            }
        });
    }

    /// <summary>
    /// Final step of the login chain: it fades the splash in and arms the countdown, so with
    /// m_SplashTime 3, Update starts the scene load about three seconds later.
    /// </summary>
    void OnDownloadXmlSuccess()
    {
        if (m_SpalshAnimator != null)
        {
            m_SpalshAnimator.Play(ANIM_FADE_IN);
        }
        m_CurSplashTime = m_SplashTime;
    }

    /// <summary>
    /// Shows the localized hint and clears the stored login result.
    /// </summary>
    void LoginFailedWithHint(Locs hint)
    {
        m_TextHint.text = Localization.Instance.L(hint);
        StickmenNetwork.Instance.loginResult.Clear();
    }

    /// <summary>
    /// Each frame, the displayed progress grows by accumulated time divided by
    /// m_ClampedMinLoadingTime, is capped at 1, and then capped at the real load progress.
    /// Activation is held by allowSceneActivation until the displayed value would pass a real
    /// progress above 0.8. Because Unity stops reporting progress at 0.9 while activation is held,
    /// the displayed value reaches 0.9 and exceeds it on the next frame before the second cap; that
    /// releases activation and lets progress reach 1 and end the loop.
    /// </summary>
    IEnumerator asyncLoadScene()
    {
        // get current load scene
        m_AccumedLoadingTime = 0;
        m_ClampedLoadingProgress = 0;
        m_InLoading = true;
        m_MultiplySpeed = 1;
        m_PrevAsyncLoadingProcess = 0;
        AsyncOperation asyncLoadingProgress = SceneManager.LoadSceneAsync(AsyncSceneName);
        asyncLoadingProgress.allowSceneActivation = false;
        while (m_ClampedLoadingProgress < 1)
        {
            if(asyncLoadingProgress.progress - m_PrevAsyncLoadingProcess < 0.01f)
            {
                m_MultiplySpeed *= 0.8f;
            }
            m_AccumedLoadingTime += m_MultiplySpeed * Time.deltaTime;
            m_ClampedLoadingProgress += m_AccumedLoadingTime / m_ClampedMinLoadingTime;
            // 处理跳出死循环：如果clampedAccumedTime一直增长，但是asyncLoadingProgress.progress不增长，那么就手动轮换状态
            m_ClampedLoadingProgress = Mathf.Min(1, m_ClampedLoadingProgress);
            // 因为加载场景的时间有限，所以这里在这个值大于某个值的时候就直接跳转
            if((m_ClampedLoadingProgress > asyncLoadingProgress.progress && asyncLoadingProgress.progress > 0.8f) || m_AccumedLoadingTime > m_AccumedLoadingTime * 2)
            {
                asyncLoadingProgress.allowSceneActivation = true;
            }
            m_PrevAsyncLoadingProcess = asyncLoadingProgress.progress;
            m_ClampedLoadingProgress = Mathf.Min(asyncLoadingProgress.progress, m_ClampedLoadingProgress);
            yield return null;
        }
        AsyncSceneName = string.Empty;
        m_InLoading = false;
    }

    /// <summary>
    /// Sizes the splash to cover the reference resolution while keeping the image aspect. For
    /// example, with a 1080x1920 reference (ratio 0.5625) and a 1920x1080 image (ratio 1.778), the
    /// second branch gives a width of 1080*1.778/0.5625, about 3413, and a height of 1920. The
    /// overflow extends past the screen edges.
    /// </summary>
    void SplashSpriteSizeAdapter(Texture2D tex, RectTransform rect, CanvasScaler scaler)
    {
        // due to the mixed portrait and landscape design need, we atuo adjust the sprite size
        float width = 0;
        float height = 0;

        float devRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float spriteRatio = tex.width * 1.0f / tex.height;
        // A reference aspect wider than the image keeps the width and stretches the height by the
        // ratio of the ratios; otherwise it keeps the height and stretches the width.
        if(devRatio > spriteRatio)
        {
            rect.sizeDelta = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y * devRatio / spriteRatio);
        }
        else
        {
            rect.sizeDelta = new Vector2(scaler.referenceResolution.x * spriteRatio / devRatio, scaler.referenceResolution.y);
        }
    }
}
