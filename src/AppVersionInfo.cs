/*
 * Shows the Android app's native version name and build code in a UI Text, and lets repeated taps
 * toggle that text's visibility. Both values come from static methods of a Java bridge class,
 * reached through the current Unity activity. Start reads them once, and toggleShow is meant to be
 * bound to a tap target.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppVersionInfo : MonoBehaviour {
    public Text versionText;

    private int accumeToggleTimes = 0;

    public int toggleTimes = 3;
        
	/// <summary>
	/// Returns string.Empty when no current activity is found. CallStatic on the bridge instance
	/// invokes the static Java method of that object's class.
	/// </summary>
	private static string GetAppNativeVersion() {
        string versionResult = string.Empty;

        AndroidJavaObject curActivity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
            .GetStatic<AndroidJavaObject> ("currentActivity");  
        if (curActivity != null) {
            AndroidJavaObject bridge = new AndroidJavaObject ("com.norlafen.nativecamar.ARModuleBridge");
            if (bridge != null) {
                versionResult = bridge.CallStatic<string> ("GetAppNativeVersion");
            }
        } else {
            Debug.LogWarning ("GetAppNativeVersion failed, Cannot find Activity.");
        }

        return versionResult;
	}

    /// <summary>
    /// Uses the same lookup as GetAppNativeVersion but returns 0 on failure, so with no activity
    /// the label reads " Build:0".
    /// </summary>
    private static int GetBundleVersionCode() {
        AndroidJavaObject curActivity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
            .GetStatic<AndroidJavaObject> ("currentActivity");  
        if (curActivity != null) {
            AndroidJavaObject bridge = new AndroidJavaObject ("com.norlafen.nativecamar.ARModuleBridge");
            if (bridge != null) { 
                return bridge.CallStatic<int> ("GetBundleVersionCode");
            }
        } else {
            Debug.LogWarning ("GetBundleVersionCode failed, Cannot find Activity.");
        }
        return 0;
    }

    void Start () {
	    if (versionText != null) {
            versionText.text = string.Empty + GetAppNativeVersion() + " Build:" + GetBundleVersionCode();
        }
	}

    /// <summary>
    /// Counts calls and flips visibility only on every toggleTimes-th call. With the default 3,
    /// calls one and two do nothing, and the third toggles the text and resets the count.
    /// </summary>
    public void toggleShow() {
        accumeToggleTimes++;

        if (accumeToggleTimes >= toggleTimes) {
            versionText.enabled = !versionText.enabled;
            accumeToggleTimes = 0;
        }
    }
}
