/*
 * Shows a timed stream of scrolling comment texts over a network video. On enable it asks
 * StickmenNetwork for the comment list of the video's URL, unless the cached list already belongs
 * to that URL. While the game controller's barrageEnabled flag is on, Update spawns one item per
 * random interval, in list order. m_NextBarrage is the shared cursor: -1 pauses spawning, 0
 * restarts from the first item, and each spawn moves it forward.
 */
using UnityEngine;


public class BarrageBehaviour : MonoBehaviour {

	const int SCREEN_HEIGHT = 1136;
	const int SCREEN_WIDTH = 640;

	public NetworkVideoPlaybackBehaviour m_VideoPlayback;	// 视频
	public Vector2 m_IntervalTime = new Vector2(0.5f, 2f);		// 弹幕消息发送时间间隔: 在此范围内随机
	public Vector2 m_ScreenYPercent = new Vector2(0f, 0.6f);		// 弹幕消息出现在屏幕y方向：在此范围（比例）内随机
	public GameObject m_BarragePrefab;			// 弹幕项预制体
	
	/// <summary>
	/// -1 means no matching list is ready or spawning was stopped; once it reaches the list's
	/// Count, nothing more spawns until it is reset.
	/// </summary>
	private int m_NextBarrage = -1;				// 接下来的弹幕
	private float m_NextIntervalTime;
	private float m_CurIntervalTime;

	private RectTransform m_BarrageRoot;		// 弹幕显示父节点
	private StickmenGameController m_GameController;

	// Use this for initialization
	void Start () {
		m_BarrageRoot = GameObject.Find("PanelScanPage").transform as RectTransform;
		m_GameController = GameObject.Find("StickmenGameController").GetComponent<StickmenGameController>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!m_GameController.barrageEnabled)
		{
			m_CurIntervalTime = 0;
			m_NextBarrage = 0;
			return;
		}
		// m_NextIntervalTime starts at 0, so the first item appears on the first enabled frame.
		if (m_CurIntervalTime < m_NextIntervalTime)
		{
			m_CurIntervalTime += Time.deltaTime;
		}
		else if (m_NextBarrage >= 0 && StickmenNetwork.Instance.barrageInfo.videoName == m_VideoPlayback.url)
		{
			var barrages = StickmenNetwork.Instance.barrageInfo.items;
			if (barrages.Count > m_NextBarrage)
			{
				AddOneBarrage(barrages[m_NextBarrage].text, m_BarragePrefab, m_BarrageRoot, m_ScreenYPercent);
				m_NextIntervalTime = Random.Range(m_IntervalTime.x, m_IntervalTime.y);
				m_CurIntervalTime = 0;
				m_NextBarrage += 1;
			}
		}
	}

	void OnEnable()
	{
		if (StickmenNetwork.Instance.barrageInfo.videoName != m_VideoPlayback.url)
		{
			m_NextBarrage = -1;
			StickmenNetwork.Instance.GetBarrageInfo(m_VideoPlayback.url, (barrageInfo) =>
			{
				OnBarrageUpdated(barrageInfo);
			});
		}
		else
		{
			m_NextBarrage = 0;
		}
	}

	void OnBarrageUpdated(BarrageInfo barrageInfo)
	{
		m_NextBarrage = 0;
	}

	public void StopBarrage()
	{
		DestroyAllBarrages();
		m_NextBarrage = -1;
	}

	public void RestartBarrage()
	{
		DestroyAllBarrages();
		m_CurIntervalTime = 0;
		m_NextBarrage = 0;
	}

	public static void AddOneBarrage(string text, GameObject barragePrefab, Transform root, Vector2 screenPercent)
	{
		var instance = GameObject.Instantiate<GameObject>(barragePrefab, root);
		RectTransform rt = instance.transform as RectTransform;
		float itemHeight = rt.sizeDelta.y;
		int numberInScreen = (int)(SCREEN_HEIGHT / itemHeight); // 屏幕能放置的标题数量（向下取整）
		// Example: an item height of 60 gives 1136/60 = 18 rows; the default (0, 0.6) range picks
		// a float in [0, 10.8], truncated to row 0–10, so row 5 sits 300 units below the root's
		// anchor.
		int randomNumber = (int)Random.Range(numberInScreen * screenPercent.x, numberInScreen * screenPercent.y);
		int randomY = (int)(itemHeight * randomNumber);
		rt.anchoredPosition = new Vector2(0, -randomY);
		var barrageItem = instance.GetComponent<BarrageItem>();
		barrageItem.text = text;
	}

	public static void DestroyAllBarrages()
	{
		var barrageItems = GameObject.FindObjectsOfType<BarrageItem>();
		if (barrageItems != null)
		{
			foreach (var item in barrageItems)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
	}
}
