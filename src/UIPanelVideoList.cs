/*
 * Rebuilds a list of offline video files, two per row, and sets the list rect's height to the
 * rows' total height. Each slot gets the Unity player manager's play method as its handler, plus a
 * delete listener. Deleting removes the video and its thumbnail from disk, then rebuilds the whole
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class UIPanelVideoList : MonoBehaviour 
{
    public delegate void CentralVideoPlayHandler(string path, ScreenOrientation orientation, float videoAspect, bool processAR, bool useIndieControl);

    public UnityEngine.UI.VerticalLayoutGroup m_ListRoot;
    public RectTransform videoListRect;
    public GameObject m_VideoPrefab;
    public UnityVideoPlayerManager m_UnityVideoPlayerManager;

    /// <summary>
    /// Number of files, not rows, listed at the last refresh. It is reset to 0 when the items are
    /// cleared.
    /// </summary>
    private int m_VideoCount;

    public int videoCount
    {
        get { return m_VideoCount; }
    }

    public void RefreshList()
    {
        RemoveAllVideoItems();

        List<FileInfo> offlineFileList = GlobalSettings.GetOfflineVideoList();

        // Added to once per row: prefab height plus layout spacing. For example, 3 files make 2
        // rows, giving 2 × (height + spacing).
        float heightVal = 0f;
        if (offlineFileList != null && offlineFileList.Count > 0)
        {
            UIPanelVideoItem item = null;
            m_VideoCount = offlineFileList.Count;

            for (int i = 0; i < offlineFileList.Count; i++)
            {
                string filePath = offlineFileList[i].FullName;
                // Changes backslash separators to forward slashes.
                filePath = filePath.Replace('\\', '/');

                UIPanelVideoSlot slot = null;
                // An even index starts a new row in slot 0; the odd index after it fills slot 1 of
                // the same row.
                if (i % 2 == 0)
                {
                    // allocate a new one
                    GameObject go = Instantiate<GameObject>(m_VideoPrefab, m_ListRoot.transform);
                    item = go.GetComponent<UIPanelVideoItem>();
                    item.SetVideoPath0(filePath, new CentralVideoPlayHandler(m_UnityVideoPlayerManager.doPlayVideo));

                    // cache the itemspacing
                    heightVal += go.transform.GetComponent<RectTransform>().sizeDelta.y;
                    heightVal += m_ListRoot.spacing;

                    slot = item.slot0;
                }
                else
                {
                    // update the same item
                    item.SetVideoPath1(filePath, new CentralVideoPlayHandler(m_UnityVideoPlayerManager.doPlayVideo));
                    
                    slot = item.slot1;
                }

                // slot is declared inside the loop, so each lambda captures its own slot.
                slot.deleteBtn.onClick.AddListener( () => { OnDeleteVideoSlot(slot); } );
            }
        }

        // update the video list height
        if (videoListRect != null)
        {
            // Also runs when there are no files, which collapses the height to 0.
            Vector2 anchorPos = videoListRect.sizeDelta;
            anchorPos.y = heightVal;
            videoListRect.sizeDelta = anchorPos;
        }
    }

    public void OnDeleteVideoSlot(UIPanelVideoSlot slot)
    {
        // delete the video
        if (File.Exists(slot.videoPath))
        {
            File.Delete(slot.videoPath);
        }

        // delete the thumb file
        if (!string.IsNullOrEmpty(slot.thumbPath) && File.Exists(slot.thumbPath))
        {
            File.Delete(slot.thumbPath);
        }

        // refresh by force
        RefreshList();
    }

    private void RemoveAllVideoItems()
    {
        // Walks the children backwards. Destroy takes effect at the end of the frame, so the old
        // rows stay until then.
        for (int i = m_ListRoot.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(m_ListRoot.transform.GetChild(i).gameObject);
        }

        m_VideoCount = 0;

        // Asks Unity to unload assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }
}
