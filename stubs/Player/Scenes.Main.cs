// Stand-in for the main page's scenes (MainScene and StudentMain hold the same page).
using UnityEngine;
using UnityEngine.UI;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void MainPage() {
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            UIMainPageNavigation navigation = Scene.Add<UIMainPageNavigation>("Navigation", canvas);
            navigation.arScanSceneName = "AR_SCAN";
            navigation.plantRecogScaneName = "Plant_Recog";
            navigation.offlineVideoSceneName = "Video_List_View";
            navigation.m_ClampLoading = true;
            navigation.m_LoadingOverLay = Scene.Add<RectTransform>("LoadingOverlay", canvas).gameObject;
            navigation.m_LoadingBar = Scene.Add<Slider>("LoadingBar", navigation.m_LoadingOverLay.transform);
            navigation.m_LoadingOverLay.SetActive(false);
            Button("ARScan", canvas, navigation.navToARScan);
            Button("PlantRecognize", canvas, navigation.navToPlantRecognize);
            Button("OfflineVideo", canvas, navigation.navToOfflineVideo);
            Button("QRScan", canvas, navigation.navToQRScan);

            UILogoSetter logo = Scene.Add<UILogoSetter>("Logo", canvas);
            logo.m_LogoImage = Scene.Add<Image>("SchoolLogo", logo);
            logo.m_LogoTrans = logo.m_LogoImage.rectTransform;
            logo.m_LogoTrans.sizeDelta = new Vector2(logo.m_RectSizeLimit, logo.m_RectSizeLimit);
            Scene.Add<UIUserInfoEnterView>("UserInfo", canvas);

            UICampaignManager campaigns = Scene.Add<UICampaignManager>("CampaignManager", canvas);
            campaigns.m_CampaignUnitPrefab = CampaignUnitPrefab();
            SolvatiaScrollRect scroll = Scene.Add<SolvatiaScrollRect>("CampaignScroll", campaigns);
            campaigns.m_CustomScroll = scroll;
            campaigns.m_CampaignListRect = (RectTransform)scroll.transform;
            campaigns.m_UnitAnchor = Scene.Add<RectTransform>("CampaignList", scroll);
            scroll.content = campaigns.m_UnitAnchor;
            // the pull hint rides on top of the list; a pull moves it below the threshold point
            scroll.updateNotifyRect = Scene.Add<RectTransform>("PullToUpdate", campaigns.m_UnitAnchor);
            scroll.updateThreasholdPoint = Scene.Add<RectTransform>("UpdateThreshold", scroll);
            scroll.updateThreasholdPoint.localPosition = new Vector3(0, -150, 0);
            scroll.scrollUpdateEvent = new SolvatiaScrollRect.SolvatiaScrollRectUpdateEvent();
            scroll.proximateClick = new SolvatiaScrollRect.SolvatiaScrollEndDrag();
            scroll.scrollUpdateEvent.AddListener(campaigns.onScrollRectSet);
            campaigns.m_NotifyCampaginText = Scene.Add<Text>("NoCampaign", campaigns);
            Listen(campaigns, campaigns.OnGameEvent);

            UICampaignDetailManager detail = Scene.Add<UICampaignDetailManager>("CampaignDetail", canvas);
            detail.m_UiName = Scene.Add<Text>("DetailName", detail);
            detail.m_UiDate = Scene.Add<Text>("DetailDate", detail);
            detail.m_UiTimeLimit = Scene.Add<Text>("DetailTimeLimit", detail);
            detail.m_UiDetailIntro = Scene.Add<Text>("DetailIntro", detail);
            detail.m_UiQuestCount = Scene.Add<Text>("DetailQuestCount", detail);
            detail.m_EnterCpn = Button("EnterCampaign", detail, detail.enterCampaign).gameObject;
            detail.m_CaptureToggle = Button("CaptureBall", detail, detail.enterOutdoorCaptureBallSet).gameObject;
            Button("DetailLeaderboard", detail, detail.showLeaderboard);
            Button("DetailBack", detail, detail.quitPage);
            detail.gameObject.SetActive(false);
            campaigns.m_CampaignDetailManager = detail;

            UICampaignEntrance entrance = Scene.Add<UICampaignEntrance>("CampaignEntrance", canvas);
            entrance.m_CampaignEntrance = entrance.gameObject;
            entrance.m_CampaignEntraceGroup = Scene.Add<RectTransform>("EntranceGroup", entrance).gameObject;
            entrance.m_CampignCodeInput = Scene.Add<InputField>("CampaignCode", entrance.m_CampaignEntraceGroup.transform);
            entrance.m_BtnCommit = Button("CommitCode", entrance.m_CampaignEntraceGroup.transform, entrance.checkAndEnterCampaignMap).gameObject;
            entrance.m_BtnQuit = Button("QuitEntrance", entrance.m_CampaignEntraceGroup.transform, entrance.BackToMainPage).gameObject;
            entrance.m_LoadignGroup = Scene.Add<RectTransform>("EntranceLoading", entrance.m_CampaignEntraceGroup.transform).gameObject;
            entrance.m_LoadingProgress = Scene.Add<Slider>("EntranceProgress", entrance.m_LoadignGroup.transform);
            entrance.m_ProgressText = Scene.Add<Text>("EntranceProgressText", entrance.m_LoadignGroup.transform);
            Text loading = Label("SceneLoadingText", entrance, "加载中…");
            entrance.m_LoadingText = loading.gameObject;
            loading.gameObject.SetActive(false);
            campaigns.m_CampaignEntrance = entrance;
            detail.m_CampaignEntrance = entrance;

            UIOptionPage options = Scene.Add<UIOptionPage>("OptionPage", canvas);
            options.m_MainManager = campaigns;
            UIButtonLabel label = Scene.Prefab<UIButtonLabel>("OptionLabel");
            label.m_BtnTitle = Scene.Add<Text>("OptionTitle", label);
            label.gameObject.AddComponent<Button>().onClick.AddListener(label.onTriggerAction);
            options.labelPrefab = label.gameObject;
            options.anchor = Scene.Add<RectTransform>("OptionList", options);
            Button("OptionClose", options, options.clearInfo);
            options.gameObject.SetActive(false);
            Button("Options", canvas, options.constructLabel);

            UIClickBackToQuitConfirm quit = Scene.Add<UIClickBackToQuitConfirm>("BackToQuit", canvas);
            Text hint = Label("QuitHint", quit, "再按一次退出");
            quit.m_UIHint = hint.rectTransform;
            hint.gameObject.SetActive(false);
            AppVersionInfo version = Scene.Add<AppVersionInfo>("AppVersion", canvas);
            version.versionText = Scene.Add<Text>("VersionText", version);
            Scene.Add<CacheUtils>("CacheUtils", canvas);

            MainTeams(canvas);
            MainLeaderboard(canvas);
            MainAchievements(canvas);
            MainProfile(canvas);
            MainCaptureConsole(canvas);
            Scene.FillAll(canvas);
        }

        /// <summary>The campaign list's row prefab: name, state, duration, icon, and a button to its detail.</summary>
        static GameObject CampaignUnitPrefab() {
            UICampaignUnit unit = Scene.Prefab<UICampaignUnit>("CampaignUnit");
            unit.rectTrans = (RectTransform)unit.transform;
            unit.m_CampaignText = Scene.Add<Text>("CampaignName", unit);
            unit.m_CampaignProgress = Scene.Add<Text>("CampaignState", unit);
            unit.m_CampaignTime = Scene.Add<Text>("CampaignTime", unit);
            unit.m_Icon = Scene.Add<Image>("CampaignIcon", unit);
            unit.m_Icon.sprite = new Sprite { name = "default_icon" };
            // As in AnswerUnit, this runtime listener is one that Unity would not carry into an
            // Instantiate copy of the prefab.
            unit.gameObject.AddComponent<Button>().onClick.AddListener(unit.onEnterCampaign);
            unit.m_CampaignNotStart = new Color(1, 0.8f, 0);
            unit.m_CampaignRunning = Color.green;
            unit.m_CampaignFinished = new Color(0.5f, 0.5f, 0.5f);
            unit.m_CampaignUnknown = Color.white;
            return unit.gameObject;
        }
    }
}
