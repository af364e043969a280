using UnityEngine;
using Vuforia;
using UnityEngine.UI;

///<summary>
///Demo Codes
///</summary>
public class IndoorPicFindGame : MonoBehaviour
{
	public GameObject gameCanvas;
	public GameObject scanCanvas;

	[Space(15)]
	public string askTip;
	public string foundTip;
	public Text tipWords;

	[Space(15)]
	public Image correctDenote;
	public Image imgMask;

	[Space(15)]
	public Image backgroundImg;
	public Image targetImg;

	[Space(15)]
	public GameObject findButton;
	public GameObject quitButton;

	/// <summary>
	/// Also stops the camera, so the scan has to be restarted through doStartFind.
	/// </summary>
	public void resetGame()
	{
		tipWords.text = askTip;
		correctDenote.enabled = false;
		imgMask.enabled = false;
		quitButton.SetActive (false);
		findButton.SetActive (true);
		DisableVuforia ();
	}

	public void doStartFind()
	{
		gameCanvas.SetActive (false);
		scanCanvas.SetActive (true);
		EnableVuforia ();
	}

	/// <summary>
	/// Swaps back to the game canvas and shows the found state before releasing the camera.
	/// </summary>
	public void onTargetFind()
	{
		scanCanvas.SetActive (false);
		gameCanvas.SetActive (true);
		tipWords.text = foundTip;
		imgMask.enabled = true;
		correctDenote.enabled = true;
		quitButton.SetActive (true);
		findButton.SetActive (false);
		DisableVuforia ();
	}

	#region AR Scene Support Toggle
	
	// Enable Vuforia in current scene
	public void EnableVuforia()
	{
		// Enable the Vuforia trackable behaviours
		TrackableBehaviour[] trackableBehaviours = FindObjectsOfType<TrackableBehaviour>();

		// Every trackable in the loaded scenes is affected, not only this game's.
		foreach (TrackableBehaviour trackableBehaviour in trackableBehaviours)
		{
			trackableBehaviour.enabled = true;
		}
		
		// Start the camera
		CameraDevice.Instance.Start();
		
		// Start the background rendering
		VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);
	}
	
	// Disable Vuforia in current scene
	public void DisableVuforia()
	{
		// You must stop the use of VuforiaBehaviours in the scense. But this is
		// very risk when ARScene devided into multiple levels
		// Find any Vuforia Behaviours
		TrackableBehaviour[] trackableBehaviours = FindObjectsOfType<TrackableBehaviour>();
		
		// Disable the Vuforia trackable behaviours
		foreach (TrackableBehaviour trackableBehaviour in trackableBehaviours)
		{
			trackableBehaviour.enabled = false;
		}
		
		// Stop the device camera
		CameraDevice.Instance.Stop();
		
		// Disable video background
		// This is done after stopping the camera as the camera can still try to
		// update the video background texture if it is not stopped first
		VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
	}
	#endregion
}
