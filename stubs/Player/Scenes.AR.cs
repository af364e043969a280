// Stand-in for the AR_SCAN and Video_List_View scenes: the AR page with its video prefab, comments and
// quit page, the offline video list (shared by both) and the full-screen video player.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void ARScan() {
            Camera camera = Scene.Add<Camera>("ARCamera");
            camera.gameObject.AddComponent<VuforiaBehaviour>();
            DisplayOrientation orientation = camera.gameObject.AddComponent<DisplayOrientation>();
            orientation.portrait = true;
            Scene.Add<MeshRenderer>("ScanLine", camera).gameObject.AddComponent<ScanLineBehaviour>().m_AutoTrackable = true;

            StickmenGameController game = Scene.Add<StickmenGameController>("StickmenGameController");
            game.m_OrientationControl = orientation;
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            RectTransform scan = game.m_ScanPage = Scene.Add<RectTransform>("PanelScanPage", canvas);
            game.m_BarrageCanvas = scan.gameObject.AddComponent<CanvasGroup>();
            game.m_HintText = Label("ScanHint", scan, "请将镜头对准学校的图片");
            UIScanBarRolling bar = Scene.Add<UIScanBarRolling>("ScanBar", scan);
            bar.rectTrans = (RectTransform)bar.transform;
            game.m_SendBarrageInputField = Scene.Add<InputField>("CommentInput", scan);
            game.m_SendBarrageBtn = Button("SendComment", scan, game.OnSendBarrage);
            game.m_BarrageEnabledSprite = new Sprite { name = "barrage_on" };
            game.m_BarrageDisabledSprite = new Sprite { name = "barrage_off" };
            game.m_BarrageBtn = Picture("CommentToggle", scan, "barrage_on").gameObject.AddComponent<Button>();
            game.m_BarrageBtn.onClick.AddListener(game.OnToogleBarrage);
            game.m_BarrageHint = Scene.Add<UITextAutoHide>("CommentHint", scan);
            game.m_BarrageHint.gameObject.SetActive(false);
            Button("LocalVideos", scan, game.OnSwitchToLocalVideoPage);

            RectTransform local = game.m_LocalVideoPage = Scene.Add<RectTransform>("PanelLocalVideo", canvas);
            local.gameObject.AddComponent<Animator>();
            Button("BackToScan", local, game.OnSwitchToScanPage);
            RectTransform quit = game.m_QuitConfirmPage = Scene.Add<RectTransform>("QuitConfirmPage", canvas);
            Label("QuitTitle", quit, "确定要退出登录吗？");
            Button("ConfirmLogout", quit, game.OnConfirmLogout);
            Button("CancelLogout", quit, game.OnCancelLogout);
            quit.gameObject.SetActive(false);

            BarrageItem barrage = Scene.Prefab<BarrageItem>("Barrage");
            barrage.speed = -200;
            ((RectTransform)barrage.transform).sizeDelta = new Vector2(600, 40);
            game.m_BarragePrefab = barrage.gameObject;
            game.m_ARVideoPrefab = ARVideo(barrage.gameObject);

            game.m_CustomPlayer = FullScreenPlayer(canvas);
            game.m_VideoList = VideoListPanel(local, game.m_CustomPlayer, out game.m_NoVideoHint);
            Scene.FillAll(game, canvas);
        }

        /// <summary>The video that ConfigTrackable mounts on each of the school's pictures.</summary>
        static GameObject ARVideo(GameObject barrage) {
            VideoNameBehaviour mount = Scene.Prefab<VideoNameBehaviour>("ARVideo");
            NetworkVideoPlaybackBehaviour video = Scene.Add<NetworkVideoPlaybackBehaviour>("Video", mount);
            TrackingEventReceiver tracking = mount.gameObject.AddComponent<TrackingEventReceiver>();
            tracking.m_OnTrackingFound.AddPersistentListener((UnityAction<bool>)video.gameObject.SetActive, true);
            tracking.m_OnTrackingLost.AddPersistentListener((UnityAction<bool>)video.gameObject.SetActive, false);
            mount.m_VideoPlayback = video;
            video.gameObject.AddComponent<MeshRenderer>();
            video.m_AutoPlay = true;
            video.m_PlayTexture = new Sprite { name = "video_play" };
            video.m_BusyTexture = new Sprite { name = "video_busy" };
            video.m_ErrorTexture = new Sprite { name = "video_error" };
            video.m_HintText = Scene.Add<Text>("VideoHint", video);
            video.m_IconPlane = Scene.Add<Image>("VideoIcon", video);
            video.m_ThumbImage = Scene.Add<Image>("VideoThumb", video);
            ((RectTransform)video.m_ThumbImage.transform).sizeDelta = new Vector2(200, 150);
            video.m_ThumbImage.gameObject.SetActive(false);
            BarrageBehaviour comments = video.m_BarrageBehaviour = video.gameObject.AddComponent<BarrageBehaviour>();
            comments.m_VideoPlayback = video;
            comments.m_BarragePrefab = barrage;
            video.gameObject.SetActive(false);
            return mount.gameObject;
        }

        static void VideoList() {
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            IndieVideoListController controller = Scene.Add<IndieVideoListController>("VideoListController", canvas);
            Scene.Add<BackToNative>("Back", canvas).currentSceneType = NativeInteractive.InnerSceneType.Video_List_View;
            controller.m_VideoList = VideoListPanel(canvas, FullScreenPlayer(canvas), out controller.m_NoVideoHint);
            Scene.FillAll(canvas);
        }

        /// <summary>The offline video list: rows of two slots, and the no-video hint.</summary>
        static UIPanelVideoList VideoListPanel(Component parent, UnityVideoPlayerManager player, out RectTransform hint) {
            UIPanelVideoList list = Scene.Add<UIPanelVideoList>("VideoList", parent);
            list.m_ListRoot = Scene.Add<VerticalLayoutGroup>("VideoListRoot", list);
            list.m_ListRoot.spacing = 20;
            list.videoListRect = (RectTransform)list.m_ListRoot.transform;
            list.m_UnityVideoPlayerManager = player;
            UIPanelVideoItem row = Scene.Prefab<UIPanelVideoItem>("VideoRow");
            ((RectTransform)row.transform).sizeDelta = new Vector2(750, 300);
            Scene.Set(row, "m_Slot_0", VideoSlot(row));
            Scene.Set(row, "m_Slot_1", VideoSlot(row));
            list.m_VideoPrefab = row.gameObject;
            hint = Label("NoVideoHint", parent, "还没有下载过视频，去扫一扫吧").rectTransform;
            hint.gameObject.SetActive(false);
            return list;
        }

        static UIPanelVideoSlot VideoSlot(UIPanelVideoItem row) {
            UIPanelVideoSlot slot = Scene.Add<UIPanelVideoSlot>("VideoSlot", row);
            RawImage preview = Scene.Add<RawImage>("Preview", slot);
            preview.gameObject.AddComponent<Button>().onClick.AddListener(slot.triggerVideoPlay);
            Scene.Set(slot, "m_PreviewImg", preview);
            Scene.Set(slot, "m_DeleteBtn", Scene.Add<Button>("Delete", slot));
            Scene.Set(slot, "m_CancelBtn", Scene.Add<Button>("Cancel", slot));
            return slot;
        }

        /// <summary>The full-screen player over the list canvas, with its portrait and landscape controls.</summary>
        static UnityVideoPlayerManager FullScreenPlayer(Canvas listCanvas) {
            UnityVideoPlayerManager player = Scene.Add<UnityVideoPlayerManager>("FullScreenPlayer");
            player.m_UnityVideoPlayer = player.gameObject.AddComponent<VideoPlayer>();
            player.m_UnityVideoPlayer.targetTexture = new RenderTexture(1024, 1024, 0) { name = "video_frame" };
            player.m_AudioSource = player.gameObject.AddComponent<AudioSource>();
            player.m_VideoListCanvas = listCanvas;
            Canvas canvas = player.m_VideoPlayCanvas = Scene.Add<Canvas>("VideoPlayCanvas", player);
            canvas.enabled = false;
            player.m_CanvasScaler = canvas.gameObject.AddComponent<CanvasScaler>();
            player.m_CanvasScaler.referenceResolution = new Vector2(750, 1334);
            player.m_VideoRawImage = Scene.Add<RawImage>("VideoScreen", canvas);
            player.m_VideoRawImage.texture = player.m_UnityVideoPlayer.targetTexture;
            player.m_VideoRawImage.gameObject.AddComponent<Button>().onClick.AddListener(player.resetUIBarShow);
            player.m_VideoTextureRect = player.m_VideoRawImage.rectTransform;
            player.m_PortraitUISet = PlayerControls("PortraitControls", canvas, player, ScreenOrientation.Portrait);
            player.m_LandscapeUISet = PlayerControls("LandscapeControls", canvas, player, ScreenOrientation.LandscapeLeft);
            player.mOverlayMask = Scene.Add<Image>("OverlayMask", canvas).gameObject;
            player.mOverlayMask.SetActive(false);
            DisplayOrientation orientation = player.m_IndieOritantionControl = Scene.Add<DisplayOrientation>("PlayOrientation", player);
            orientation.landscape = orientation.portrait = true;
            orientation.enabled = false;
            Scene.FillAll(player);
            return player;
        }

        static UnityVideoPlayerUISet PlayerControls(string name, Canvas canvas, UnityVideoPlayerManager player, ScreenOrientation side) {
            UnityVideoPlayerUISet set = Scene.Add<UnityVideoPlayerUISet>(name, canvas);
            set.m_Orientation = side;
            set.m_SelfTrans = (RectTransform)set.transform;
            set.m_PlayIcon = new Sprite { name = "icon_play" };
            set.m_PauseIcon = new Sprite { name = "icon_pause" };
            set.m_PlayButtonImage = Picture("PlayPause", set, "icon_pause");
            set.m_PlayButtonImage.gameObject.AddComponent<Button>().onClick.AddListener(player.togglePlayState);
            set.m_PlayerSlider = Scene.Add<UnityVideoPlayerPlayBackSlider>("TimeBar", set);
            set.m_PlayerSlider.onValueChanged.AddListener(player.setPlayFrame);
            set.m_CurrentTime = Label("CurrentTime", set, "00:00");
            set.m_TotalTime = Label("TotalTime", set, "00:00");
            set.m_SpeedChanger = Label("Speed", set, "1x");
            set.m_SpeedChanger.gameObject.AddComponent<Button>().onClick.AddListener(player.switchPlaybackSpeed);
            set.m_1xSpeedButton = Picture("Speed1x", set, "speed_1x");
            set.m_1xSpeedButton.gameObject.AddComponent<Button>().onClick.AddListener(player.setNormalSpeed);
            set.m_2xSpeedButton = Picture("Speed2x", set, "speed_2x");
            set.m_2xSpeedButton.gameObject.AddComponent<Button>().onClick.AddListener(player.set2xHighSpeed);
            Button("Rotate", set, player.togglePlayOrientation);
            Button("QuitPlay", set, () => player.quitPlayMode());
            set.gameObject.SetActive(false);
            return set;
        }
    }
}
