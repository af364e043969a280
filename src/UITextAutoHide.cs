/*
 * Setting text shows the object and starts a timer that hides it again after m_DisplayTime
 * seconds. A timer value of -1 means no countdown is running.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextAutoHide : MonoBehaviour
{
    private Text m_Text;
    public float m_DisplayTime = 5.0f;
    private float m_CurDisplayTime = -1.0f;

    void Awake()
    {
        m_Text = GetComponent<Text>();
    }

    void Update()
    {
        if (m_CurDisplayTime >= 0.0f)
        {
            m_CurDisplayTime += Time.deltaTime;

            if (m_CurDisplayTime >= m_DisplayTime)
            {
                gameObject.SetActive(false);
                m_CurDisplayTime = -1.0f;
            }
        }
    }

    public string text
    {
        get { return m_Text.text; }
        set
        {
            gameObject.SetActive(true);
            m_Text.text = value;
            // Setting the text again while it is shown restarts the full display time.
            m_CurDisplayTime = 0.0f;
        }
    }
}
