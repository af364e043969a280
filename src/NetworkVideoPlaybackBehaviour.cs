/*
 * Plays a networked video on a mesh under a Vuforia image target, with a thumbnail image covering
 * it until playback starts. OnEnable starts downloads of a thumbnail, a scan thumbnail and the
 * video through StickmenNetwork, and the video callback creates the VideoPlayerHelper and sets
 * mDownloadFinished. OnRenderObject then runs the InitVideoPlayer, LoadVideo and PrepareVideo
 * coroutines in sequence, guarded by mIsInited and mInitInProgess, and afterwards polls the
 * player, sending each change through HandleStateChange for icons, hint text and Vuforia's enabled
 * flag. OnDisable and an application pause tear the player down but keep the playback position for
 * the next initialisation. Update and OnMouseDown together tell a single tap from a double tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Downloads a video and its thumbnails from the network and plays the video
/// on top of the recognised image target.
/// </summary>
public class NetworkVideoPlaybackBehaviour : MonoBehaviour
{
    /// <summary>
    /// Static switch read in OnDoubleClick: true plays through m_GameController.m_CustomPlayer,
    /// false goes through GlobalVideoPlayerHelper.RequestPlayFullScreenVideo.
    /// </summary>
    private static bool USE_CUSTOM_VIDEO_PLAYER = true;

    
    public string m_Url = null;
    public string m_Thumb = null;
    /// <summary>
    /// Only settable through scan_thumb, and only read when OnEnable starts the downloads; its
    /// image is written into the same m_ThumbImage as m_Thumb, so whichever callback runs later
    /// decides the sprite.
    /// </summary>
    private string m_ScanThumb = null;
    public Sprite m_PlayTexture = null;
    public Sprite m_BusyTexture = null;
    public Sprite m_ErrorTexture = null;
    public bool m_AutoPlay = false;
    public bool m_FillImage = false;
    /// <summary>
    /// Extra factor applied on top of the image-target size when m_FillImage is set; 1.02 makes the
    /// thumbnail and the video mesh 2% larger than the target in both directions.
    /// </summary>
    public float m_FillImageExt = 1.02f;
    public Text m_HintText = null;
    public Image m_IconPlane = null;
    public Image m_ThumbImage = null;
    public BarrageBehaviour m_BarrageBehaviour = null;

    /// <summary>
    /// Shared by every instance; LoadVideo sets it just before the Load call and clears it again on
    /// both the success and the failure path.
    /// </summary>
    private static bool sLoadingLocked = false;
    /// <summary>
    /// Set once in the video download callback after GlobalVideoPlayerHelper.GetRealLocalPath;
    /// LoadVideo passes it through StickmenGameController.GetRealLocalPath before loading.
    /// </summary>
    private string mLocalPath = string.Empty;
    private VideoPlayerHelper.MediaType mMediaType = VideoPlayerHelper.MediaType.ON_TEXTURE_FULLSCREEN;
    /// <summary>
    /// Holds the state last passed to HandleStateChange. Every caller assigns it only after that
    /// call, so HandleStateChange still sees the previous state while it runs.
    /// </summary>
    private VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

    /// <summary>
    /// A non-null handle means that download has already been started; OnEnable tests these so
    /// re-enabling the component does not download again.
    /// </summary>
    private WWW mVideoWww = null;
    private WWW mThumbWww = null;
    private WWW mThumbScanWww = null;

    private VideoPlayerHelper mVideoPlayer = null;
    /// <summary>
    /// mIsInited is true once PrepareVideo has finished; mInitInProgess is true from the start of
    /// InitVideoPlayer and keeps OnRenderObject from launching the coroutine chain a second time;
    /// mDownloadFinished is set by the download callback and is never cleared here.
    /// </summary>
    private bool mIsInited = false;
    private bool mInitInProgess = false;
    private bool mDownloadFinished = false;
    private bool mAppPaused = false;
    /// <summary>
    /// True when the video file already exists at StickmenNetwork's local path; it suppresses the
    /// progress hint text in Update and HandleStateChange.
    /// </summary>
    private bool mIsReadFromLocal = false;
    private Texture2D mVideoTexture = null;
    /// <summary>
    /// Position stored by OnDisable and by an application pause; PrepareVideo seeks to it only when
    /// it is greater than zero and the video plays on texture.
    /// </summary>
    private float mSeekPosition = 0.0f;
    /// <summary>
    /// Written in PrepareVideo and used by OnRenderObject to choose between UpdateVideoData
    /// (texture) and GetStatus (fullscreen) polling.
    /// </summary>
    private bool isPlayableOnTexture = false;
    /// <summary>
    /// Wanted visibility of m_IconPlane; HandleStateChange writes it and CheckIconPlaneVisibility
    /// applies it on render.
    /// </summary>
    private bool mIconPlaneActive = false;
    
    private ImageTargetBehaviour mImageTarget = null;
    private Renderer mVideoMeshRenderer = null;

    /// <summary>
    /// Tap detection: a first OnMouseDown starts mMouseDownCounter, and if no second press arrives
    /// within mMouseDownTime seconds (0.5), Update treats it as a single click.
    /// </summary>
    private bool mIsMouseDown = false;
    private float mMouseDownCounter = 0.0f;
    private float mMouseDownTime = 0.5f;
    /// <summary>
    /// Looked up by object name in Start; OnDoubleClick uses its m_CustomPlayer.
    /// </summary>
    private StickmenGameController m_GameController = null;

    #region PROPERTIES

    private VideoPlayerHelper videoPlayer
    {
        get
        {
            return mVideoPlayer;
        }
    }

    private VideoPlayerHelper.MediaState currentState
    {
        get
        {
            return mCurrentState;
        }
    }

    private VideoPlayerHelper.MediaType mediaType
    {
        get
        {
            return mMediaType;
        }
        set
        {
            mMediaType = value;
        }
    }
    
    public bool autoPlay
    {
        get
        {
            return m_AutoPlay;
        }
    }

    public string url
    {
        get
        {
            return m_Url;
        }
        set
        {
            m_Url = value;
        }
    }

    public string thumb
    {
        get
        {
            return m_Thumb;
        }
        set
        {
            m_Thumb = value;
        }
    }

    /// <summary>
    /// Must be set before OnEnable runs, because that is the only place the scan thumbnail download
    /// starts.
    /// </summary>
    public string scan_thumb
    {
        get
        {
            return m_ScanThumb;
        }
        set
        {
            m_ScanThumb = value;
        }
    }

    #endregion // PROPERTIES

    #region UNTIY MONOBEHAVIOUR METHODS
    
    void OnEnable()
    {
        // Checks the cache early so mIsReadFromLocal is already correct if the URL turns out to be
        // valid; the same check is repeated where the video download starts.
        if (!string.IsNullOrEmpty(m_Url))
        {
            string localpath = StickmenNetwork.GetLocalPath(m_Url);
            mIsReadFromLocal = File.Exists(localpath);
        }

        // A null or empty URL puts the component straight into ERROR, which shows the error icon
        // and the localized error text.
        if (m_Url == null || m_Url.Length == 0)
        {
            Debug.Log("Please set a video url");
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
        }
        else
        {
            // The thumbnail download starts only once per component; the scan thumbnail download
            // is nested here, so it starts at the same time and also only once.
            if (mThumbWww == null)
            {
                // The sprite covers the whole downloaded texture with its pivot at the bottom-left
                // corner (Vector2.zero).
                mThumbWww = StickmenNetwork.Instance.DownloadResource(m_Thumb, delegate(bool bSuccess, string path, WWW www)
                {
                    if (bSuccess && www.texture != null)
                    {
                        Texture2D image = www.texture;
                        Sprite sp = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                        RectTransform rt = m_ThumbImage.transform as RectTransform;

                        m_ThumbImage.sprite = sp;

                        // Fill mode sizes the thumbnail from the image target, in units of 100.
                        // For a portrait target of 2 x 4 the size becomes (0.5, 1), giving a
                        // sizeDelta of (51, 102) with the 1.02 factor. A landscape target of 4 x 2
                        // is not normalised and gives (408, 204).
                        if (m_FillImage && mImageTarget != null)
                        {
                            Vector2 si = mImageTarget.GetSize();
                            if (si.x < si.y)
                            {
                                si = new Vector2(si.x / si.y, 1.0f);
                            }
                            rt.sizeDelta = new Vector2(si.x * 100.0f * m_FillImageExt, si.y * 100.0f * m_FillImageExt);
                        }
                        else
                        {
                            // Keeps the current width and derives the height from the image's
                            // aspect ratio; for a width of 200 and a 640 x 360 image the height
                            // becomes 200 * 360 / 640 = 112.5.
                            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x * image.height / image.width);
                        }

                        m_ThumbImage.gameObject.SetActive(true);
                    }
                }, null);

                if (mThumbScanWww == null)
                {
                    // Same handling as the thumbnail callback above; this one writes the same
                    // image.
                    mThumbScanWww = StickmenNetwork.Instance.DownloadResource(m_ScanThumb, delegate(bool bSuccess, string path, WWW www)
                    {
                        if (bSuccess && www.texture != null)
                        {
                            Texture2D image = www.texture;
                            Sprite sp = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                            RectTransform rt = m_ThumbImage.transform as RectTransform;

                            m_ThumbImage.sprite = sp;

                            if (m_FillImage && mImageTarget != null)
                            {
                                Vector2 si = mImageTarget.GetSize();
                                // Unlike the thumbnail callback, a portrait target is not
                                // normalised here, so a 2 x 4 target gives a sizeDelta of (204,
                                // 408).
                                rt.sizeDelta = new Vector2(si.x * 100.0f * m_FillImageExt, si.y * 100.0f * m_FillImageExt);
                            }
                            else
                            {
                                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x * image.height / image.width);
                            }

                            m_ThumbImage.gameObject.SetActive(true);
                        }
                    }, null);
                }
            }
            
            // The video download also starts only once; on later enables only the else branch
            // below can run.
            if (mVideoWww == null)
            {
                // Reporting NOT_READY shows the busy icon and enables the hint text, which Update
                // then fills with download progress.
                HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
                mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

                string localpath = StickmenNetwork.GetLocalPath(m_Url);
                mIsReadFromLocal = File.Exists(localpath);
                
                if (mIsReadFromLocal)
                {
                    m_HintText.text = string.Empty;
                    m_HintText.enabled = false;
                }
                
                // On success the player is created only once, with the resolved path; setting
                // mDownloadFinished is what lets OnRenderObject start initialisation. On failure
                // the state goes to ERROR and nothing is retried.
                mVideoWww = StickmenNetwork.Instance.DownloadResource(m_Url, delegate(bool bSuccess, string path, WWW www)
                {
                    if (bSuccess)
                    {
                        if (mVideoPlayer == null)
                        {
                            mVideoPlayer = new VideoPlayerHelper();
                            path = GlobalVideoPlayerHelper.GetRealLocalPath(path);
                            mVideoPlayer.SetFilename(path);
                            mLocalPath = path;

                            StickmenNetwork.Instance.AddVideoThumbCache(m_Url, m_Thumb);
                        }

                        mDownloadFinished = true;
                    }
                    else
                    {
                        HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
                        mCurrentState = VideoPlayerHelper.MediaState.ERROR;
                    }
                }, null);
            }
            else if (mVideoWww.isDone && mVideoPlayer != null)
            {
                // A failed download made no player, so there is nothing to initialise.
                mDownloadFinished = true;
            }
        }

        // Forces the x scale negative whatever its sign was, so repeated enables keep the mesh
        // mirrored instead of flipping it back and forth: both 0.1 and -0.1 become -0.1.
        transform.localScale = new Vector3(-1.0f * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
    }
    
    /// <summary>
    /// Since mDownloadFinished stays true and the flags are reset here, the next OnRenderObject
    /// after re-enabling starts the whole initialisation chain again.
    /// </summary>
    void OnDisable()
    {
        // Pause video and de-initialize the video player upon disabling
        if (videoPlayer != null)
        {
            // Pausing first lets GetCurrentPosition read the position before Deinit releases the
            // player.
            mVideoPlayer.OnPause();
            mSeekPosition = mVideoPlayer.GetCurrentPosition();
            mVideoPlayer.Deinit();
            mIsInited = false;
            mInitInProgess = false;

            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

            // The thumbnail covers the mesh again until a later autoplay hides it.
            m_ThumbImage.gameObject.SetActive(true);
        }

        // Barrages are cleared on every disable, even when no player was ever created.
        BarrageBehaviour.DestroyAllBarrages();
    }
    
    void Start()
    {
        m_GameController = GameObject.Find("StickmenGameController").GetComponent<StickmenGameController>();

        // Needs this object to have a parent; the image target is looked up on the grandparent,
        // and when there is none mImageTarget stays null and fill sizing is skipped.
        if (this.transform.parent.parent != null)
        {
            mImageTarget = this.transform.parent.parent.GetComponent<ImageTargetBehaviour>();
        }
        // PrepareVideo enables this renderer once texture playback is ready.
        mVideoMeshRenderer = GetComponent<Renderer>();
    }

    void Update()
    {
        // While the video is downloading, the progress fraction is truncated to a whole percent:
        // 0.374 becomes 37, shown after the localized "preparing" text.
        if (mVideoWww != null && mCurrentState == VideoPlayerHelper.MediaState.NOT_READY)
        {
            if (mIsReadFromLocal)
            {
                m_HintText.text = string.Empty;
                m_HintText.enabled = false;
            }
            else
            {
                int progress = (int)(mVideoWww.progress * 100.0f);
                m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_PREPARING) + progress.ToString() + "%";
            }
        }

        if (m_AutoPlay)
        {
            if (videoPlayer != null && videoPlayer.IsPlayableOnTexture())
            {
                // PAUSED is included, so while m_AutoPlay is set a paused video resumes on the
                // next frame; REACHED_END is not included, so a finished video does not loop
                // automatically.
                if (mCurrentState == VideoPlayerHelper.MediaState.READY || mCurrentState == VideoPlayerHelper.MediaState.PAUSED || mCurrentState == VideoPlayerHelper.MediaState.STOPPED)
                {
                    videoPlayer.Play(false, videoPlayer.GetCurrentPosition());
                    // The thumbnail is hidden through Invoke half a second later instead of at
                    // once, so it still covers the mesh while playback starts.
                    Invoke("DelayToHideThumbImage", 0.5f);
                }
            }
        }

        // If no second tap arrives before the counter reaches mMouseDownTime, the press is handled
        // as a single click and the tap state is cleared.
        if (mIsMouseDown)
        {
            mMouseDownCounter += Time.deltaTime;
            if (mMouseDownCounter >= mMouseDownTime)
            {
                OnClick();
                mIsMouseDown = false;
            }
        }
    }

    void DelayToHideThumbImage()
    {
        m_ThumbImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// This method will be called by Unity when rendering
    /// </summary>
    void OnRenderObject()
    {
        // We redraw the video and poll the status all the time for better responsiveness
        // This code should be moved to Update(), if this script is modified for non-interactive
        // (i.e. video playback only) use

        CheckIconPlaneVisibility();

        // we do not update the video texture if the download of the file has not been finished yet
        // otherwise the video player opens wrong files
        if (mDownloadFinished)
        {
            // Make sure that the video is only initalized once after the download has finished
            if (mIsInited == false)
            {
                // Without this guard each render call during the pending initialisation would
                // start another InitVideoPlayer coroutine; the flag is cleared at the end of
                // PrepareVideo, in OnDisable and on application pause.
                if (!mInitInProgess)
                {
                    mInitInProgess = true;
                    StartCoroutine(InitVideoPlayer());
                }
            }
            else
            {
                // We query if the video texture is playable..if not, then we can't do the proper
                // update below and can abort done
                if (isPlayableOnTexture)
                {
                    // Updates the video data and returns the current state
                    VideoPlayerHelper.MediaState newState = mVideoPlayer.UpdateVideoData();
                    if (newState == VideoPlayerHelper.MediaState.PLAYING ||
                        newState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                    {
                        // The native player changes GPU state outside Unity, so Unity's cached
                        // render state is invalidated while a video is playing.
                        GL.InvalidateState();
                    }


                    // is there a new state?
                    if (newState != mCurrentState)
                    {
                        HandleStateChange(newState);
                        mCurrentState = newState;
                    }
                }
                else
                {
                    // we are playing a fullscreen video

                    VideoPlayerHelper.MediaState newState = mVideoPlayer.GetStatus();
                    // In fullscreen there is no texture to fill, so only the player status is
                    // polled.
                    if (newState == VideoPlayerHelper.MediaState.PLAYING ||
                        newState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                    {
                        GL.InvalidateState();
                    }
                    if (newState != mCurrentState)
                    {
                        HandleStateChange(newState);
                        mCurrentState = newState;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A second press before Update fires the single click counts as a double click, and clearing
    /// mIsMouseDown cancels that pending single click.
    /// </summary>
    private void OnMouseDown()
    {
        if (!mIsMouseDown)
        {
            mIsMouseDown = true;
            mMouseDownCounter = 0.0f;
        }
        else
        {

            OnDoubleClick();
            mIsMouseDown = false;
        }
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Initialize the VideoPlayerHelper, this must always happen on
    /// the render/GL thread, not on the Unity thread
    /// </summary>
    private IEnumerator InitVideoPlayer()
    {
        // The player is initialised for whichever graphics API Vuforia is rendering with.
        VuforiaRenderer.RendererAPI api = VuforiaRenderer.Instance.GetRendererAPI();
        if (mVideoPlayer.Init(api))
        {
            yield return new WaitForEndOfFrame();

            // Since we are using the render thread we must load the video *after*
            // the Vuforia VideoPlayer is initialized, to make sure it is setup
            // correctly
            StartCoroutine(LoadVideo());
        }
        else
        {
            Debug.Log("Could not initialize video player");

            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;

            // Overwrites the generic error text that HandleStateChange(ERROR) has just set;
            // mInitInProgess stays true, so initialisation is not retried until OnDisable or a
            // pause clears it.
            m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_EDIT_NOT_SUPPORT);
        }
    }

    /// <summary>
    /// Load the video, this must happen on the render/GL thread after
    /// the VideoPlayer has been initialized
    /// </summary>
    private IEnumerator LoadVideo()
    {
        sLoadingLocked = true;

        // The path stored by the download callback is resolved again through
        // StickmenGameController before loading.
        string realLocalPath = StickmenGameController.GetRealLocalPath(mLocalPath);

        // Loads without autoplay and from position 0; any saved position is applied later in
        // PrepareVideo.
        if (mVideoPlayer.Load(realLocalPath, mMediaType, false, 0.0f))
        {
            yield return new WaitForEndOfFrame();

            sLoadingLocked = false;

            StartCoroutine(PrepareVideo());
        }
        else
        {
            // The lock is cleared on failure too, so a failed load does not leave it set.
            sLoadingLocked = false;

            Debug.Log("Could not load video '" + mLocalPath + "' for media type " + mMediaType);
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
        }
    }

    /// <summary>
    /// All work after loading the video i.e. prepare it,
    /// this will be done asynchronously
    /// </summary>
    private IEnumerator PrepareVideo()
    {
        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();

        if (state == VideoPlayerHelper.MediaState.ERROR)
        {
            Debug.Log("Cannot prepare video, as the player is in error state.");

            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
            // mInitInProgess stays true, as when InitVideoPlayer fails, so OnRenderObject does
            // not initialise again until OnDisable clears it.
            yield break;
        }
        else
        {
            // wait until player is ready
            while (mVideoPlayer.GetStatus() == VideoPlayerHelper.MediaState.NOT_READY)
            {
                // Polls once per frame, at the end of the frame, until the player leaves
                // NOT_READY; ERROR or any other state ends the wait.
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("VideoPlayer ready.");
            // Only GL_20 counts as OpenGL; any other API gets the sized BGRA32 texture in
            // InitVideoTexture.
            bool isOpenGLRendering = (VuforiaRenderer.Instance.GetRendererAPI() ==
                                      VuforiaRenderer.RendererAPI.GL_20);
            InitVideoTexture(isOpenGLRendering);

            // Check if we are playing on texture - if not, the video plays on a full screen area
            isPlayableOnTexture = mVideoPlayer.IsPlayableOnTexture();

            if (isPlayableOnTexture)
            {
                // Register the new texture id with the video player
                mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                // Fit the video to the target
                int texture_w = mVideoPlayer.GetVideoWidth();
                int texture_h = mVideoPlayer.GetVideoHeight();

                // Fill mode sizes the mesh from the target: a 2 x 4 target becomes (0.5, 1) and
                // gives a scale of (-0.051, 0.1, 0.102). The mesh is scaled in x and z, and x
                // stays negative to keep the mirroring set in OnEnable.
                if (m_FillImage && mImageTarget != null)
                {
                    Vector2 si = mImageTarget.GetSize();
                    if (si.x < si.y)
                    {
                        si = new Vector2(si.x / si.y, 1.0f);
                    }
                    transform.localScale = new Vector3(-si.x * 0.1f * m_FillImageExt, 0.1f, si.y * 0.1f * m_FillImageExt);
                }
                else if (texture_w > 0 && texture_h > 0)
                {
                    // Otherwise the width is fixed and the depth follows the video's aspect ratio:
                    // 1280 x 720 gives 0.5625 and a scale of (-0.1, 0.1, 0.05625). With a zero
                    // width or height the scale is left unchanged.
                    float width_scale = 0.1f;
                    float height_scale = (float)texture_h / (float)texture_w;
                    transform.localScale = new Vector3(-width_scale, 0.1f, 0.1f * height_scale);
                }

                // The mesh renderer is only enabled on the texture path; fullscreen playback
                // leaves it as it is.
                mVideoMeshRenderer.enabled = true;
                if (mSeekPosition > 0.0f)
                {
                    mVideoPlayer.SeekTo(mSeekPosition);
                }
            }
            else
            {
                // If not then we check the state: if it's ready then we launch it in fullscreen directly
                state = mVideoPlayer.GetStatus();
                // In fullscreen mode the current player state is reported straight away, since no
                // texture or mesh setup is needed.
                HandleStateChange(state);
                mCurrentState = state;
            }

            // tell Update() we are done initializing
            mIsInited = true;
        }

        // Cleared once the player is ready, so a later re-initialisation is possible.
        mInitInProgess = false;
        yield return new WaitForEndOfFrame();
    }

    void OnApplicationPause(bool pause)
    {
        mAppPaused = pause;

        // A pause arriving before initialisation has finished does nothing, so an initialisation
        // still in progress is not torn down.
        if (!mIsInited)
            return;

        if (pause)
        {
            // The App is being paused
            if (mVideoPlayer != null)
            {
                // The same teardown as OnDisable, except that the thumbnail is not shown again and
                // barrages are kept.
                mVideoPlayer.OnPause();
                mSeekPosition = mVideoPlayer.GetCurrentPosition();
                mVideoPlayer.Deinit();
                mIsInited = false;
                mInitInProgess = false;

                HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
                mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
            }
        }

    }

    void OnDestroy()
    {
        if (mVideoPlayer != null)
        {
            // The player's native resources are released, and the reference is cleared so nothing
            // can use it afterwards.
            mVideoPlayer.Deinit();
            mVideoPlayer = null;
        }
    }

    /// <summary>
    /// Changes only the sprite; the icon plane's visibility is still controlled by
    /// mIconPlaneActive.
    /// </summary>
    public void ShowBusyIcon()
    {
        if (m_IconPlane != null)
        {
            m_IconPlane.sprite = m_BusyTexture;
        }
    }

    public void ShowPlayIcon()
    {
        if (m_IconPlane != null)
        {
            m_IconPlane.sprite = m_PlayTexture;
        }
    }

    public void OnClick()
    {
        // Only an ended or stopped video is restarted from 0; in any other state a tap only
        // restarts the barrage.
        if ((currentState == VideoPlayerHelper.MediaState.REACHED_END) ||
            (currentState == VideoPlayerHelper.MediaState.STOPPED))
        {
            videoPlayer.Play(false, 0);
        }

        m_BarrageBehaviour.RestartBarrage();
    }

    public void OnDoubleClick()
    {
        // Fullscreen playback needs the downloaded file; if it is not in the local cache, a double
        // tap does nothing.
        string filepath = StickmenNetwork.GetLocalPath(m_Url);

        if (File.Exists(filepath))
        {
            if (USE_CUSTOM_VIDEO_PLAYER)
            {
                // The aspect ratio comes from the sprite currently shown, which may be the scan
                // thumbnail: a 1280 x 720 thumbnail gives about 1.78.
                float ratio = (float)m_ThumbImage.sprite.texture.width / (float)m_ThumbImage.sprite.texture.height;
                ScreenOrientation orientation = Screen.orientation;
                // Every orientation other than the two landscape ones, face up and upside-down
                // included, is passed on as Portrait.
                if (orientation != ScreenOrientation.LandscapeLeft && orientation != ScreenOrientation.LandscapeRight)
                    orientation = ScreenOrientation.Portrait;

                // Converts the playback position into a 0 to 1 fraction for the custom player; 30
                // seconds into a 120 second video gives 0.25.
                float position = mVideoPlayer.GetCurrentPosition() / mVideoPlayer.GetLength();
                m_GameController.m_CustomPlayer.doPlayVideo(filepath, orientation, ratio, true, true);
                m_GameController.m_CustomPlayer.forceAnchorToPlayPosition(position);
            }
            else
            {
                // This path chooses the orientation only from the thumbnail's shape, and uses
                // Portrait when there is no sprite or texture.
                ScreenOrientation orientation = ScreenOrientation.Portrait;

                if (m_ThumbImage.sprite != null && 
                    m_ThumbImage.sprite.texture != null && 
                    m_ThumbImage.sprite.texture.width > m_ThumbImage.sprite.texture.height)
                {
                    orientation = ScreenOrientation.LandscapeLeft;
                }

                GlobalVideoPlayerHelper.RequestPlayFullScreenVideo(filepath, orientation);
            }
        }
    }
    
    private void InitVideoTexture(bool isOpenGLRendering)
    {
        int texture_w = mVideoPlayer.GetVideoWidth();
        int texture_h = mVideoPlayer.GetVideoHeight();

        Debug.Log("InitVideoTexture with size: " + texture_w + " x " + texture_h);

        // The texture of an earlier initialisation (before OnDisable or a pause) is freed first.
        if (mVideoTexture != null)
        {
            Destroy(mVideoTexture);
        }

        // GL gets an empty 0 x 0 RGB565 texture that the native player fills, while other APIs get
        // a BGRA32 texture at the video's size.
        if (isOpenGLRendering)
        {
            // OpenGL starts with an empty texture that the plugin fills
            mVideoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
        }
        else
        {
            // DirectX expects a texture to be initialized with the right aspect ratio
            mVideoTexture = new Texture2D(texture_w, texture_h, TextureFormat.BGRA32, false);
        }

        // Set texture parameters
        mVideoTexture.filterMode = FilterMode.Bilinear;
        // Clamping stops the edge texels from wrapping around to the opposite side when the video
        // is sampled near its borders.
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }

    /// <summary>
    /// Handle playback state changes
    /// </summary>
    private void HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        // The video texture is only put on the material for PLAYING and PAUSED, so other states
        // leave the material as it is.
        if (newState == VideoPlayerHelper.MediaState.PLAYING ||
            newState == VideoPlayerHelper.MediaState.PAUSED)
        {
            // Assign texture id to the material
            Material mat = GetComponent<Renderer>().material;
            mat.mainTexture = mVideoTexture;

            mat.mainTextureScale = new Vector2(1.0f, 1.0f);
        }


        
        // Chooses the icon and hint text for each state. Any state not listed, PLAYING included,
        // sets the icon plane to hidden.
        switch (newState)
        {
            case VideoPlayerHelper.MediaState.REACHED_END:
            case VideoPlayerHelper.MediaState.PAUSED:
            case VideoPlayerHelper.MediaState.STOPPED:
            case VideoPlayerHelper.MediaState.READY:
            {
                if (m_IconPlane != null)
                {
                    m_IconPlane.sprite = m_PlayTexture;
                }

                mIconPlaneActive = true;


                m_HintText.text = string.Empty;
                m_HintText.enabled = false;
                break;
            }

            case VideoPlayerHelper.MediaState.NOT_READY:
            case VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN:
            {
                if (m_IconPlane != null)
                {
                    m_IconPlane.sprite = m_BusyTexture;
                }
                mIconPlaneActive = true;

                // While the video is not ready, the hint stays enabled so Update can show download
                // progress, unless the file is already cached.
                if (mIsReadFromLocal)
                {
                    m_HintText.text = string.Empty;
                    m_HintText.enabled = false;
                }
                else
                {
                    m_HintText.enabled = true;
                }
                break;
            }

            case VideoPlayerHelper.MediaState.ERROR:
            {
                if (m_IconPlane != null)
                {
                    m_IconPlane.sprite = m_ErrorTexture;
                }
                mIconPlaneActive = true;
                

                // The error state always shows the localized error text, even when the file was
                // cached.
                m_HintText.enabled = true;
                m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_ERROR);
                break;
            }

            default:
            {
                mIconPlaneActive = false;
                break;
            }
        }

        // Pause the VuforiaBehaviour depending on the state the video player is in:
        if (newState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            // Vuforia is switched off while playing fullscreen, and switched back on only when the
            // previous state (mCurrentState, still unchanged during this call) was fullscreen.
            VuforiaBehaviour.Instance.enabled = false;
        }
        else if (mCurrentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            VuforiaBehaviour.Instance.enabled = true;
        }
    }


    /// <summary>
    /// Modify the visibility of the Icon Plane depending on the state of the video
    /// player
    /// </summary>
    private void CheckIconPlaneVisibility()
    {
        // Called on every render from OnRenderObject.
        Renderer renderer = GetComponent<Renderer>();

        // While the mesh renderer is disabled, the icon plane keeps whatever visibility it last
        // had.
        if (renderer.enabled && m_IconPlane != null && m_IconPlane.gameObject.activeSelf != mIconPlaneActive)
        {
            m_IconPlane.gameObject.SetActive(mIconPlaneActive);
        }
    }


    #endregion // PRIVATE_METHODS
}
