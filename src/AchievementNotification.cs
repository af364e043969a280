/*
 * Controls one achievement notification popup: setIcon puts the same sprite into both image slots,
 * and exit plays a hide animation once, then after m_hideTime seconds hides the DoozyUI
 * notification, or destroys the object if none is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class AchievementNotification : MonoBehaviour
{
    [SerializeField]
    protected Image m_icon;
    [SerializeField]
    protected Image m_icon2;
    [SerializeField]
    protected Animator m_animator;
    [SerializeField]
    protected string m_hideAnimation;
    [SerializeField]
    protected float m_hideTime = 1f;

    private bool m_exit = false;

    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void setIcon(Sprite icon)
    {
        if(m_icon) m_icon.sprite = icon;
        if(m_icon2) m_icon2.sprite = icon;
    }

    public void exit()
    {
        // The guard makes repeated exit calls harmless, so the hide animation and delayed removal
        // happen once.
        if(!m_exit)
        {
            m_exit = true;
            if (m_animator != null)
            {
                m_animator.Play(m_hideAnimation);
            }
            // The delay lets the hide animation play before removal; it runs even with no
            // animator.
            Invoke("DestroyNotification", m_hideTime);
        }
    }

    void DestroyNotification()
    {
        UINotification notification = GetComponent<UINotification>();
        if (notification != null)
        {
            notification.HideNotification(true);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
