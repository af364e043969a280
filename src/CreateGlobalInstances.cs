/*
 * On wake, sets the target frame rate to at least 30, creates one persistent instance of a global
 * prefab shared across scenes, and starts the analytics SDK.
 */
using UnityEngine;

public class CreateGlobalInstances : MonoBehaviour 
{
	public GameObject m_Prefab;
	private static GameObject ms_PrefabInstance;

	public int targetFrame = 30;
	
	void Awake () 
	{
		// Values below 30 are raised; e.g. targetFrame 20 gives 30, while 60 stays 60.
		Application.targetFrameRate = Mathf.Max(targetFrame, 30);
		//create global gameobject.
		if (ms_PrefabInstance == null)  
		{  
			ms_PrefabInstance = GameObject.Instantiate(m_Prefab);  
			GameObject.DontDestroyOnLoad(ms_PrefabInstance);
		}
		TalkingDataGA.OnStart ("YOUR_TALKINGDATA_APP_ID", "Stickman-II");
	}

	public static GameObject prefabInstance{
		get{ return ms_PrefabInstance;}
	}
}
