// Stand-in for the QA_Game and Entrance scenes, and the main page's capture-ball console.
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void QAGame() {
            Scene.Add<VuforiaBehaviour>("ARCamera");
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            QAGame game = Scene.Add<QAGame>("QAGame");
            BackToNative back = game.gameObject.AddComponent<BackToNative>();
            back.currentSceneType = NativeInteractive.InnerSceneType.QA_Game;
            game.globalQuitInterface = back;
            UIGameHandler ui = Scene.Add<UIGameHandler>("UIGameHandler", canvas);
            game.m_UIARScanSets = ui;
            Listen(ui, ui.onUIGameEvent);

            Transform gameCanvas = Scene.Add<Transform>("Game", ui);
            ui.gameCanvas = gameCanvas.gameObject;
            ui.uiCampaignLeftTime = Scene.Add<Text>("TimeLeft", gameCanvas);
            ui.uiQuestCountDown = Scene.Add<Text>("AnswerCountDown", gameCanvas);
            ui.uiScorePad = Scene.Add<Transform>("ScorePad", gameCanvas).gameObject;
            ui.uiQuestScore = Scene.Add<Text>("QuestScore", ui.uiScorePad.transform);
            ui.uiUserTotalScore = Scene.Add<Text>("TotalScore", ui.uiScorePad.transform);
            ui.uiQuestOrderGroup = Scene.Add<Transform>("QuestOrderGroup", gameCanvas).gameObject;
            ui.uiQuestOrder = Scene.Add<Text>("QuestOrder", ui.uiQuestOrderGroup.transform);
            ui.quitButton = Button("QuitButton", gameCanvas, game.checkQuitAnswer).gameObject;

            // the scan question's page, and the camera's page while it looks for the target
            Transform ar = Scene.Add<Transform>("ARPage", gameCanvas);
            ui.arCanvasPage = ar.gameObject;
            ui.tipWords = Scene.Add<Text>("Tip", ar);
            ui.askTip = "请找到图中的目标并扫描";
            ui.foundTip = "已找到目标";
            ui.targetImg = Scene.Add<Image>("Thumbnail", ar);
            ui.targetImg.sprite = new Sprite { name = "thumbnail" };
            ui.correctDenote = Scene.Add<Image>("Found", ar);
            ui.findButton = Button("FindButton", ar, ui.setToARScanFindingStage).gameObject;
            ui.scanCanvasPage = Label("ScanHint", ui, "请将相机对准目标").gameObject;

            // the common question's page: the question and its answer rows in a scroll view
            Transform qa = Scene.Add<Transform>("QAPage", gameCanvas);
            ui.qaCanvasPage = qa.gameObject;
            ui.uiMainQuestion = Scene.Add<Transform>("Question", qa).gameObject;
            SolvatiaScrollRect scroll = Scene.Add<SolvatiaScrollRect>("Scroll", ui.uiMainQuestion.transform);
            scroll.proximateClick = new SolvatiaScrollRect.SolvatiaScrollEndDrag();
            scroll.scrollUpdateEvent = new SolvatiaScrollRect.SolvatiaScrollRectUpdateEvent();
            QuestionAreaAutoSize area = Scene.Add<QuestionAreaAutoSize>("QuestionArea", scroll);
            ui.areaAutosizer = area;
            area.m_SolvatiaScroll = scroll;
            area.questionText = Scene.Add<Text>("QuestionText", area);
            area.textTransform = area.questionText.rectTransform;
            area.textAnchor = Scene.Add<RectTransform>("Answers", area);
            area.answerUnitPrefab = AnswerUnit().gameObject;
            ui.uiQASubmitButton = area.uiBtnSubmitAnswer = Button("Submit", qa, game.onSubmitUserAnswer);
            ui.qaCorrectDenote = Scene.Add<Image>("Mark", qa);
            ui.sprCorrect = new Sprite { name = "right" };
            ui.sprIncorrect = new Sprite { name = "wrong" };

            // the finish page: cleared, times up or expired, with the campaign's leaderboard
            Transform finish = Scene.Add<Transform>("FinishPage", gameCanvas);
            ui.finishCanvasPage = finish.gameObject;
            ui.uiFinishText = Scene.Add<Text>("FinishText", finish);
            ui.txtFinishWordCleard = "恭喜完成全部题目";
            ui.txtFinishWordTimesUp = "答题时间到";
            ui.txtFinishWordExipred = "活动已结束";
            ui.txtWaitForStart = "活动尚未开始";
            ui.uiLeaderboard = Scene.Add<Transform>("LeaderboardGroup", finish).gameObject;
            ui.m_LeadboardManager = Leaderboard(ui.uiLeaderboard.transform);

            Transform mask = Scene.Add<Transform>("Transition", canvas);
            ui.uiTransitionMaskPage = mask.gameObject;
            ui.uiTraisionNextTitle = Scene.Add<Text>("NextTitle", mask);
            ui.uiTransitionCountdown = Scene.Add<Text>("Countdown", mask);
            mask.gameObject.SetActive(false);
            Scene.FillAll(canvas);
        }

        /// <summary>The QASelectUnit row prefab: a toggle named Answer with its text.</summary>
        static QASelectUnit AnswerUnit() {
            QASelectUnit unit = Scene.Prefab<QASelectUnit>("AnswerUnit");
            unit.rectTrans = (RectTransform)unit.transform;
            unit.toggle = Scene.Add<SolvatiaInScrollToggle>("Answer", unit);
            // AddListener adds a runtime listener. Unity does not serialize these, so in Unity a
            // copy made by Instantiate drops it, while a listener wired in the inspector is kept.
            unit.toggle.onValueChanged.AddListener(unit.onUnitToggle);
            unit.answerText = Scene.Add<Text>("AnswerText", unit.toggle);
            return unit;
        }

        static void Entrance() {
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            NativeInteractive native = Scene.Add<NativeInteractive>("NativeInteractive", canvas);
            native.m_LoadingGroup = Scene.Add<Transform>("Loading", native).gameObject;
            native.m_LoadingBar = Scene.Add<Slider>("LoadingBar", native.m_LoadingGroup.transform);
            native.m_LoadingText = Scene.Add<Text>("LoadingText", native.m_LoadingGroup.transform);
        }

        /// <summary>The teacher's capture-ball console on the main page, hidden until the detail page's
        /// capture toggle opens it.</summary>
        static void MainCaptureConsole(Canvas canvas) {
            UICaptureBallConsole console = Scene.Add<UICaptureBallConsole>("CaptureBallConsole", canvas);
            console.m_StateText = Scene.Add<Text>("BallState", console);
            console.m_StartBtn = Button("StartBall", console, console.startBallMove);
            console.m_StopBtn = Button("StopBall", console, console.stopBallMove);
            Button("CloseConsole", console, () => console.gameObject.SetActive(false));
            console.gameObject.SetActive(false);
            canvas.GetComponentInChildren<UICampaignDetailManager>(true).mCaptureBallConsole = console;
        }
    }
}
