/*
 * A single video cell. On Start it looks in the thumbnail cache for an entry whose video maps to
 * this slot's path. It downloads that thumbnail into the preview image and records the thumbnail's
 * local path for deletion. Play uses the preview texture's size to choose orientation and aspect,
 * then sends the video to the central Unity player handler or to the platform full-screen player.
 * The preview texture is destroyed along with the slot.
 */
using UnityEngine;

public class UIPanelVideoSlot : MonoBehaviour
{
    private const float LONE_CLICK_TIME = 0.2f;

    private const string ANIM_FADE_IN = "FadeIn";
    private const string ANIM_FADE_OUT = "FadeOut";

    private UIPanelVideoList.CentralVideoPlayHandler m_CentralPlayHandler;

    [SerializeField]
    private UnityEngine.UI.Button m_CancelBtn;

    [SerializeField]
    private UnityEngine.UI.Button m_DeleteBtn;

    [SerializeField]
    private UnityEngine.UI.RawImage m_PreviewImg;

    private string m_VideoPath;
    private string m_ThumbPath;
    // Use this for initialization
    void Start()
    {
        m_CancelBtn.onClick.AddListener(()=>
        {
            OnFadeOut();
        });

        // initialize thumb
        StickmenNetwork.VideoThumbCache thumbCache = StickmenNetwork.Instance.videoThumbCache;

        if (thumbCache.items != null)
        {
            for (int i = 0; i < thumbCache.items.Length; i++)
            {
                StickmenNetwork.VideoThumbCacheItem cacheItem = thumbCache.items[i];
                // Cache entries name videos; GetLocalPath turns the name into a path to compare
                // with the videoPath set by the list.
                string localPath = StickmenNetwork.GetLocalPath(cacheItem.video_name);

                // Only the first match gets a thumbnail request, and then the loop stops.
                if (localPath == videoPath)
                {
                    // update thumb image
                    StickmenNetwork.Instance.DownloadResource(
                        cacheItem.thumb_name,
                        (bool bSuccess, string path, WWW www) =>
                    {
                        // A slot destroyed before the download ends takes no texture.
                        if (bSuccess && www.texture != null && this != null)
                        {
                            // Saving the path lets OnDeleteVideoSlot remove the thumbnail file
                            // together with the video.
                            m_ThumbPath = path;
                            previewImg.texture = www.texture;
                        }
                    }, null);

                    break;
                }
            }
        }
    }

    void OnDestroy()
    {
        // Clears the image's reference, then destroys the downloaded texture it held.
        Texture prevTex = previewImg.texture;
        previewImg.texture = null;

        Destroy(prevTex);
    }

    public string videoPath
    {
        get
        {
            return m_VideoPath;
        }

        set
        {
            m_VideoPath = value;
        }
    }

    public UIPanelVideoList.CentralVideoPlayHandler playHandler
    {
        set
        {
            m_CentralPlayHandler = value;
        }
    }

    public string thumbPath
    {
        get { return m_ThumbPath; }
        set { m_ThumbPath = value; }
    }

    public UnityEngine.UI.Button cancelBtn
    {
        get { return m_CancelBtn; }
    }

    public UnityEngine.UI.Button deleteBtn
    {
        get { return m_DeleteBtn; }
    }

    public UnityEngine.UI.RawImage previewImg
    {
        get { return m_PreviewImg; }
    }

    private void OnFadeIn()
    {

    }

    private void OnFadeOut()
    {

    }
    
    public void triggerVideoPlay()
    {
        // Without a thumbnail there is no size to derive aspect or orientation from, so play does
        // nothing.
        if (previewImg == null || previewImg.texture == null)
        {
            return;
        }

        // A 1280x720 thumbnail gives an aspect of about 1.78 and LandscapeLeft; 720x1280 gives
        // 0.5625 and Portrait. A square thumbnail stays Portrait.
        float aspect = (float)previewImg.texture.width / (float)previewImg.texture.height;

        ScreenOrientation orientation = ScreenOrientation.Portrait;
        if (previewImg.texture != null && previewImg.texture.width > previewImg.texture.height)
        {
            orientation = ScreenOrientation.LandscapeLeft;
        }

        // The Unity player path passes false for both processAR and useIndieControl.
        if (GlobalVideoPlayerHelper.UseUnityVideoPlayer)
        {
            // use unity's player play the video centrally
            m_CentralPlayHandler(videoPath, orientation, aspect, false, false);
            return;
        }
        else
        {
            // use platform based handler play the video
            GlobalVideoPlayerHelper.RequestPlayFullScreenVideo(videoPath, orientation);
        }
    }
}
