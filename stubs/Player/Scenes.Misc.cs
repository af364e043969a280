// Stand-in for the Plant_Recog and picture-find scenes, the main page's achievement and profile
// pages, and the global prefab's achievement icons and unlock notice.
using DoozyUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vuforia;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void PlantRecog() {
            Camera camera = Scene.Add<Camera>("ARCamera");
            camera.gameObject.AddComponent<VuforiaBehaviour>();
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            PlantRecognizer plant = Scene.Add<PlantRecognizer>("PlantRecognizer", canvas);
            plant.serverAddress = Player.PlantUrl;
            plant.imageCapture = camera.gameObject.AddComponent<PhotoCamAssist>();
            plant.strCaptureHint = "对准植物，点击拍照识别";
            plant.strInRecoganizing = "正在识别…";
            plant.strContinueHint = "点击重新拍照继续识别";
            plant.uiTxtPhotoHint = Label("PhotoHint", canvas, plant.strCaptureHint);
            plant.uiImgPreview = Picture("Preview", canvas, "captured_frame");
            plant.uiTxtPlantName = Scene.Add<Text>("PlantName", canvas);
            plant.uiBtnCapture = Picture("CaptureButton", canvas, "btn_capture");
            plant.uiBtnCapture.gameObject.AddComponent<Button>().onClick.AddListener(plant.doCapturePlantImageStart);
            Button("Retake", canvas, plant.resetUI);
            BackToNative back = Scene.Add<BackToNative>("Back", canvas);
            back.currentSceneType = NativeInteractive.InnerSceneType.Plant_Recog;
            back.gameObject.AddComponent<Button>().onClick.AddListener(back.SwitchToNativeUI);
            Listen(plant, plant.OnGameEvent);
        }

        static void PicFind() {
            Scene.Add<Camera>("ARCamera").gameObject.AddComponent<VuforiaBehaviour>();
            IndoorPicFindGame game = Scene.Add<IndoorPicFindGame>("PicFindGame");
            game.askTip = "找一找：图中的画挂在哪里？";
            game.foundTip = "找到了！";
            Canvas gameCanvas = Scene.Add<Canvas>("GameCanvas", game);
            Canvas scanCanvas = Scene.Add<Canvas>("ScanCanvas", game);
            game.gameCanvas = gameCanvas.gameObject;
            game.scanCanvas = scanCanvas.gameObject;
            game.tipWords = Label("TipWords", gameCanvas, game.askTip);
            game.backgroundImg = Picture("Background", gameCanvas, "picfind_background");
            game.targetImg = Picture("Target", gameCanvas, "picfind_target");
            game.imgMask = Picture("Mask", gameCanvas, "picfind_mask", false);
            game.correctDenote = Picture("Correct", gameCanvas, "picfind_correct", false);
            game.findButton = Button("Find", gameCanvas, game.doStartFind).gameObject;
            game.quitButton = Button("Quit", gameCanvas, game.resetGame).gameObject;
            game.quitButton.SetActive(false);
            Label("ScanHint", scanCanvas, "请对准要找的画");
            scanCanvas.gameObject.SetActive(false);
            ImageTargetBehaviour target = Scene.Add<ImageTargetBehaviour>("ImageTarget");
            Scene.Set(target, "m_TrackableName", "picfind_painting");
            target.gameObject.AddComponent<SendMessageTrackableEventHandler>();
            Scene.Add<TrackingEventReceiver>("OnFound", target).m_OnTrackingFound.AddListener(game.onTargetFind);
            BackToNative back = Scene.Add<BackToNative>("Back", game);
            back.backToMainMenu = true;
            back.gameObject.AddComponent<Button>().onClick.AddListener(back.SwitchToNativeUI);
        }

        /// <summary>The global prefab's AchievementManager: its inspector icons by uid, and the unlock notice.</summary>
        static void Achievements(AchievementManager manager) {
            string[] icons = { "walk_copper", "walk_silver", "ball_copper", "ball_silver", "qa_copper", "qa_silver", "team_copper", "team_silver" };
            Scene.Set(manager, "m_localAchievementDefine", new System.Collections.Generic.List<AchievementDefine>(System.Linq.Enumerable.Select(icons,
                (icon, i) => new AchievementDefine { uid = i + 1, icon = icon, iconSprite = new Sprite { name = icon } })));
            AchievementNotification notice = Scene.Prefab<AchievementNotification>("AchievementNotification");
            notice.gameObject.AddComponent<UINotification>();
            Scene.Set(notice, "m_icon", Scene.Add<Image>("UnlockIcon", notice));
            Scene.FillAll(notice);
            UIManager.NotificationPrefabs["AchievementNotification"] = notice.gameObject;
        }

        static void MainAchievements(Canvas canvas) {
            RectTransform panel = Scene.Add<RectTransform>("AchievementPanel", canvas);
            UIAchievementPage page = Scene.Add<UIAchievementPage>("AchievementPage", panel);
            RectTransform grid = Scene.Add<RectTransform>("AchievementGrid", page);
            grid.sizeDelta = new Vector2(760, 1000);
            grid.gameObject.AddComponent<GridLayoutGroup>();
            Scene.Set(page, "m_contentView", grid);
            Scene.Set(page, "m_cellSize", new Vector2(180, 240));
            for (int i = 0; i < 20; i++) {
                AchievementItem item = Scene.Add<AchievementItem>("Achievement", grid);
                Scene.Set(item, "m_layout", item.transform);
                Scene.Set(item, "m_icon", Scene.Add<Image>("AchievementIcon", item));
                Scene.Set(item, "m_titleText", Scene.Add<Text>("AchievementTitle", item));
                foreach (string[] f in new[] { new[] { "m_progressText", "AchievementProgress", "" }, new[] { "m_timeText", "AchievementDate", "" }, new[] { "m_notGetText", "AchievementLocked", "未获得" } }) {
                    Text text = Label(f[1], item, f[2]);
                    text.gameObject.SetActive(false);
                    Scene.Set(item, f[0], text);
                }
            }
            Button("Achievements", canvas, page.Toggle);
            Button("AchievementsClose", page, page.Toggle);
            panel.gameObject.SetActive(false);
            Scene.Add<EnterVuforiaTest>("EnterVuforiaTest", canvas);
        }

        static void MainProfile(Canvas canvas) {
            UIUserInfoPage page = Scene.Add<UIUserInfoPage>("UserInfoPage", canvas);
            UIEditLabel row = Scene.Prefab<UIEditLabel>("ProfileRow");
            row.m_Title = Scene.Add<Text>("RowTitle", row);
            row.m_ContentText = Scene.Add<InputField>("RowContent", row);
            row.m_ContentText.onEndEdit.AddPersistentListener((UnityAction)row.onContentEditFinished);
            row.m_ContentImage = Picture("RowImage", row, "portrait_frame");
            row.m_ContentImage.gameObject.AddComponent<Button>().onClick.AddListener(row.onClickContentImage);
            row.m_EditDenote = Picture("RowEditable", row, "pencil");
            page.labelPrefab = row.gameObject;
            page.anchor = Scene.Add<RectTransform>("ProfileRows", page);
            page.processMark = Scene.Add<RectTransform>("Saving", page).gameObject;
            page.processMark.SetActive(false);
            Button("ProfileSave", page, page.saveProfile);
            Button("ProfileClose", page, page.clearInfo);
            page.gameObject.SetActive(false);
            CacheUtils cache = canvas.GetComponentInChildren<CacheUtils>(true);
            if (cache != null) {
                Button("ClearUserCache", canvas, cache.clearUserCache);
                Button("ClearCampaignCache", canvas, cache.clearCampaignCache);
            }
        }
    }
}
