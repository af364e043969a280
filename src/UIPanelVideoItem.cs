/*
 * A list row holding two video slots. RefreshList fills slot 0, and slot 1 when another file
 * follows. On Start, a slot left without a video path is hidden.
 */
using UnityEngine;

public class UIPanelVideoItem : MonoBehaviour
{
    [SerializeField]
    private UIPanelVideoSlot m_Slot_0;

    [SerializeField]
    private UIPanelVideoSlot m_Slot_1;

    /// <summary>
    /// Start runs after RefreshList's setters have been called on a new row, so an odd final file
    /// leaves slot 1 hidden.
    /// </summary>
    void Start()
    {
        if (string.IsNullOrEmpty(m_Slot_0.videoPath))
        {
            m_Slot_0.gameObject.SetActive(false);
        }

        if (string.IsNullOrEmpty(m_Slot_1.videoPath))
        {
            m_Slot_1.gameObject.SetActive(false);
        }
    }

    public void SetVideoPath0(string path, UIPanelVideoList.CentralVideoPlayHandler handler)
    {
        m_Slot_0.videoPath = path;
        m_Slot_0.playHandler = handler;
    }

    public void SetVideoPath1(string path, UIPanelVideoList.CentralVideoPlayHandler handler)
    {
        m_Slot_1.videoPath = path;
        m_Slot_1.playHandler = handler;
    }

    public UIPanelVideoSlot slot0
    {
        get { return m_Slot_0; }
    }

    public UIPanelVideoSlot slot1
    {
        get { return m_Slot_1; }
    }
}
