/*
 * Forwards requests from the game to the Android host app through JNI. Every method looks up the
 * current activity of com.unity3d.player.UnityPlayer. All but pickPortrait use it only as a
 * presence check, then call a static method of the same name on the ARModuleBridge Java class.
 * When no activity is found, each of these logs a warning and returns a default (an empty string,
 * false or 0) without calling Java. pickPortrait instead calls an instance method on the activity
 * and passes a GameObject name and a method name.
 */
using System;
using UnityEngine;
public static class PlatformHelper {
	
	static PickPortraitCallback sPortraitCallback;
	/// <summary>
	/// Sends cbGameObjectName and cbMethodName to the activity's pickPortraitImage as a two-element
	/// argument array, then releases the JNI handles for the activity and the UnityPlayer class.
	/// </summary>
	public static void pickPortrait(PickPortraitCallback callback, string cbGameObjectName, string cbMethodName) {
		var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
		if (activity != null) {
			activity.Call("pickPortraitImage", new object[] {cbGameObjectName, cbMethodName});
			activity.Dispose();
		}
		unityJC.Dispose();
	}

		/* GetNextSceneName
	 * Get the scene name, which could be a empty string if native has not set.
	 */
		public static string GetNextSceneName()
		{
			string strNextScene = string.Empty;
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				// A new bridge object is built on each call; CallStatic on it runs the static
				// method of its class, so no instance state is involved.
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					strNextScene = arBirdge.CallStatic<string>("GetNextSceneName");
				}
			}
			else
				UnityEngine.Debug.LogWarning("GetNextSceneName failed, Cannot find Activity.");
			// Besides an unset value on the native side, a missing activity also leaves this as
			// the empty string.
			return strNextScene;
		}

		/* IsScanTypeQuestion
	 * Get the value if this scan is a question.
	 * The bool value will indicate that in platform, which question display type to use.
	*/
		public static bool IsScanTypeQuestion()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// A missing activity gives false, the same as a native false, so callers
					// cannot tell the two apart.
					return arBirdge.CallStatic<bool>("IsScanTypeQuestion");
				}
			}
			else
				UnityEngine.Debug.LogWarning("IsScanTypeQuestion failed, Cannot find Activity.");
			return false;
		}

		/* GetQuestionIndex
		 * Get question ID, only usable when a question is triggered
		 * */
		public static int GetQuestionIndex()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// A missing activity returns 0, which looks the same as a native index of 0.
					return arBirdge.CallStatic<int>("GetQuestionIndex");
				}
			}
			else
				UnityEngine.Debug.LogWarning("GetQuestionIndex failed, Cannot find Activity.");
			return 0;
		}

		/* GetCampaignIndex
		 * Get campaign ID
		 * */
		public static int GetCampaignIndex()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// The same 0 fallback applies here when no activity is found.
					return arBirdge.CallStatic<int>("GetCampaignIndex");
				}
			}
			else
				UnityEngine.Debug.LogWarning("GetCampaignIndex failed, Cannot find Activity.");
			return 0;
		}

		/* SetQAGameResult
		 * when game over, for all question or capture ball, call this method to set to native,
		 * native will process the score and trans result to respond page.
		 * */
		public static void SetQAGameResult(int campaignId, int questionId, int score, bool noRetract)
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// CallStatic sends the four values as its params array; Unity maps int and
					// bool to Java int and boolean, so the Java method must take those types in
					// this order.
					arBirdge.CallStatic("SetQAGameResult", campaignId, questionId, score, noRetract);
				}
			}
			else
				UnityEngine.Debug.LogWarning("SetQAGameResult failed, Cannot find Activity.");
		}

		/* CallNativeShowUp
		*/
		public static void CallNativeShowUp(int prevSceneType)
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// prevSceneType crosses as a Java int; nothing comes back, so a missing
					// activity shows only as the logged warning.
					arBirdge.CallStatic("CallNativeShowUp", prevSceneType);
				}
			}
			else
				UnityEngine.Debug.LogWarning("CallNativeShowUp failed, Cannot find Activity.");
		}

		/// <summary>
		/// sessionID and crsf default to empty strings that are still sent, so the Java method
		/// receives four arguments either way.
		/// </summary>
		public static void CallTransToNavitePage(int nativeSceneType, int campaignUID, string sessionID = "", String crsf = "")
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					arBirdge.CallStatic("CallTransToNavitePage", nativeSceneType, campaignUID, sessionID, crsf);
				}
			}
			else
				UnityEngine.Debug.LogWarning("CallTransToNavitePage failed, Cannot find Activity.");
		}

		public static bool NeedQuitApplication()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// false is also the answer when there is no activity, so no quit is signalled
					// in that case.
					return arBirdge.CallStatic<bool>("NeedQuitApplication");
				}
			}
			else
				UnityEngine.Debug.LogWarning("NeedQuitApplication failed, Cannot find Activity.");
			return false;
		}

		public static int GetCaptureBallScore(int cpnID)
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// cpnID is the only argument passed; 0 comes back when there is no activity.
					return arBirdge.CallStatic<int>("GetCaptureBallScore", cpnID);
				}
			}
			else
				UnityEngine.Debug.LogWarning("GetCaptureBallScore failed, Cannot find Activity.");
			return 0;
		}
		
		public static int GetOutdoorStepsCount()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// The step count is whatever Java returns; 0 when there is no activity.
					return arBirdge.CallStatic<int>("GetOutdoorStepsCount");
				}
			}
			else
				UnityEngine.Debug.LogWarning("GetOutdoorStepsCount failed, Cannot find Activity.");
			return 0;
		}

		public static void PressBackOnMainPage()
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// Fire-and-forget: no value comes back from Java.
					arBirdge.CallStatic("PressBackOnMainPage");
				}
			}
			else
				UnityEngine.Debug.LogWarning("PressBackOnMainPage failed, Cannot find Activity.");
		}

		public static void SetCampaignInfo(string content)
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// content is passed unchanged as a Java string.
					arBirdge.CallStatic("SetCampaignInfo", content);
				}
			}
			else
				UnityEngine.Debug.LogWarning("SetCampaignInfo failed, Cannot find Activity.");
		}

		public static void OnImageShare(string imageFilePath)
		{
			var unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				AndroidJavaObject arBirdge = new AndroidJavaObject("com.norlafen.nativecamar.ARModuleBridge");
				if (arBirdge != null)
				{
					// imageFilePath is handed to Java as is; this method does not check that the
					// file exists.
					arBirdge.CallStatic("OnImageShare", imageFilePath);
				}
			}
			else
				UnityEngine.Debug.LogWarning("OnImageShare failed, Cannot find Activity.");
		}

	/// <summary>
	/// Shape of a portrait-pick handler: it receives the picked image's local URL as a string.
	/// </summary>
	public delegate void PickPortraitCallback(string imageLocalURL);
}
