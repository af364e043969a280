/*
 * Quits the application on a second Escape press made within m_DurationTime seconds of the first.
 * The first press shows an optional hint and starts a timer; when the timer runs out, the hint
 * hides and the next press counts as a first press again.
 */
using UnityEngine;

public class UIClickBackToQuitConfirm : MonoBehaviour {
    public RectTransform m_UIHint;
    public float m_DurationTime = 3.0f;

    private bool m_IsClicked = false;
    private float m_CurDurationTime = 0.0f;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_IsClicked)
            {
                Application.Quit();
            }
            else
            {
                m_IsClicked = true;
                m_CurDurationTime = 0.0f;
                if (m_UIHint != null)
                {
                    m_UIHint.gameObject.SetActive(true);
                }
            }
        }

        // update the duration timer
        if (m_IsClicked)
        {
            // The timer also advances on the frame of the first press. With the default of 3, the
            // second press must come before 3 seconds of accumulated frame time.
            m_CurDurationTime += Time.deltaTime;
            if (m_CurDurationTime >= m_DurationTime)
            {
                m_IsClicked = false;
                m_CurDurationTime = 0.0f;
                if (m_UIHint != null)
                {
                    m_UIHint.gameObject.SetActive(false);
                }
            }
        }
    }
}
