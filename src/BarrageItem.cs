/*
 * Scrolls one comment text sideways at speed units per second and destroys it once its x falls
 * below -1920; text reaches the Text component only in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BarrageItem : MonoBehaviour
{
	const int SCREEN_HEIGHT = 1136;
	const int SCREEN_WIDTH = 640;

	public string text;
	public float speed;

	private Text m_TextUI;

	void Start()
	{
		m_TextUI = GetComponent<Text>();
		m_TextUI.text = text;
	}

	void Update()
	{
		RectTransform rt = transform as RectTransform;
		if (rt.anchoredPosition.x < -1920)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Vector2 pos = rt.anchoredPosition;
			pos.x += (speed * Time.deltaTime);
			rt.anchoredPosition = pos;
		}
	}
}
