/*
 * Renders one achievement cell. A scale setter sizes its layout, and showAchievement fills the
 * icon and title. It then shows either the unlock time or, for an achievement not yet unlocked,
 * the overlay, a not-obtained label and a progress text built from the definition's unit settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_layout;
    [SerializeField]
    protected Image m_icon;
    [SerializeField]
    protected Text m_titleText;
    [SerializeField]
    protected Text m_progressText;
    [SerializeField]
    protected Text m_timeText;
    [SerializeField]
    protected Text m_notGetText;
    [SerializeField]
    protected Image m_overlayImage;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setSize(Vector2 size)
    {
        // Only x and y are scaled and z keeps its current value, so callers pass one uniform
        // factor in both components.
        m_layout.localScale = new Vector3(size.x, size.y, m_layout.localScale.z);
    }

    /// <summary>
    /// 展示成就
    /// </summary>
    /// <param name="define">成就定义</param>
    /// <param name="progress">成就累积进度</param>
    /// <param name="unlock">成就解锁记录</param>
    public void showAchievement(AchievementDefine define, AchieveProgress progress, AchieveUnlock unlock)
    {
        // Without a sprite in the definition, the icon keeps whatever sprite it already had,
        // possibly one from an earlier call on this reused cell.
        if (define.iconSprite != null)
        {
            m_icon.sprite = define.iconSprite;
        }
        m_titleText.text = define.title;
        if (unlock != null)
        {
            m_notGetText.gameObject.SetActive(false);
            m_timeText.gameObject.SetActive(true);
            m_overlayImage.gameObject.SetActive(false);
            m_progressText.gameObject.SetActive(false);

            m_timeText.text = unlock.date + "获得";
        }
        else
        {
            m_notGetText.gameObject.SetActive(true);
            m_timeText.gameObject.SetActive(false);
            m_overlayImage.gameObject.SetActive(true);

            int number = 0;
            // A missing progress record counts as zero, so the text reads 0/N.
            if (progress != null)
            {
                number = progress.number;
            }
            if (define.unit == 1)
            {
                m_progressText.text = string.Format("{0:D}/{1:D}{2:S}", number, define.number, define.unitDes);
            }
            else
            {
                // Values are divided by unit for display. With unit 1000, number 2500 and
                // define.number 10000, this yields 2.5 and 10. unitDefine uses integer division,
                // so 10500 shows as 10, and unit must not be zero or the division throws.
                float unitNumber = number * 1.0f / define.unit;
                int unitDefine = define.number / define.unit;
                m_progressText.text = string.Format("{0:f1}{1:S}/{2:D}{3:S}{4:S}", unitNumber, define.unitStr, unitDefine, define.unitStr, define.unitDes);
            }
            m_progressText.gameObject.SetActive(true);
        }
    }
}
