/*
 * Handles leaving a Unity scene. When GlobalSettings.UNITY_MAIN_PAGE is set, it either loads the
 * Unity main scene or, for a QA_Game scene, reports the scene as finished to NativeInteractive and
 * loads the transition scene. Update sends the Escape key (the Android back button) through the
 * same logic unless a video player is handling it. When UNITY_MAIN_PAGE is false, both entry
 * points do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToNative : MonoBehaviour {

	/// <summary>
	/// Selects the exit path; only QA_Game can lead to the transition scene.
	/// </summary>
	public NativeInteractive.InnerSceneType currentSceneType;

    public bool backToMainMenu;

    /// <summary>
    /// Button variant: toMainMenu or the backToMainMenu field forces the main scene. Unlike the
    /// parameterless overload, it never checks the active campaign type.
    /// </summary>
    public void SwitchToNativeUI (bool toMainMenu) {
		if (GlobalSettings.UNITY_MAIN_PAGE) {
            if (backToMainMenu || toMainMenu) {
                SceneManager.LoadScene (GlobalSettings.UNITY_MAIN_SCENE);
            } else {
                //If "Game and Quest", back to Quest:
                if (currentSceneType == NativeInteractive.InnerSceneType.QA_Game) {
                    NativeInteractive.SetUnitySceneFinish (currentSceneType);
                    SceneManager.LoadScene (GlobalSettings.UNITY_TRANSITION_SCENE);
                }
                else {
                    //Go MainMenu:
                    SceneManager.LoadScene (GlobalSettings.UNITY_MAIN_SCENE);
                }
            }
		}
	}

    /// <summary>
    /// Back-key variant. An active GradeChecking campaign skips SetUnitySceneFinish and goes
    /// straight to the main scene. A null anywhere in the campaign chain falls through to the
    /// finish-and-transition path.
    /// </summary>
    public void SwitchToNativeUI() {
        if (GlobalSettings.UNITY_MAIN_PAGE) {
            if (backToMainMenu) {
                SceneManager.LoadScene (GlobalSettings.UNITY_MAIN_SCENE);
            } else {
                //If "Game and Quest", back to Quest:
                if (currentSceneType == NativeInteractive.InnerSceneType.QA_Game) {
                    //如果Campaign为年级之星，则直接回到主界面，不进入Transition
                    if (StickmenNetwork.Instance.campaignData != null 
                        && StickmenNetwork.Instance.campaignData.activeCampaignTarget != null
                        && StickmenNetwork.Instance.campaignData.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.GradeChecking) {
                        SceneManager.LoadScene (GlobalSettings.UNITY_MAIN_SCENE);
                    } else {
                        NativeInteractive.SetUnitySceneFinish(currentSceneType);
                        SceneManager.LoadScene(GlobalSettings.UNITY_TRANSITION_SCENE);
                    }
                }
                else
                {
                    //Go MainMenu:
                    SceneManager.LoadScene (GlobalSettings.UNITY_MAIN_SCENE);
                }
            }
        }
    }

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
            //如果当前应该由视频播放响应BACK事件，则游戏管理器忽略这里的事件。
            if (GlobalVideoPlayerHelper.IsInUnityVideoPlaying) {
                return;
            }

			SwitchToNativeUI ();
		}
	}
}
