/*
 * Runs one question-answer session in the AR scene. At start it loads the campaign's Vuforia
 * dataset and picks the active question set from the shared campaign data: the next available set
 * for indoor campaigns, or a set chosen by a platform-supplied index for outdoor ones. Answers
 * come from the submit button (onSubmitUserAnswer) or from a matched AR target (onFoundARTarget),
 * and both go to syncAnswerWithServer. Its server callback feeds processAnswer, which scores the
 * answer, records the set's result and schedules the next question or set. Outdoor capture-ball
 * campaigns use their own server calls and a server-granted answer countdown. Update ticks that
 * countdown, and FixedUpdate ticks the campaign's remaining time, which is reloaded whenever the
 * server reports a new value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Vuforia;
using DoozyUI;
using LitJson;

public class QAGame : MonoBehaviour
{
    /// <summary>
    /// Index into activeQuestionSet.questionList of the question on screen; reset to 0 by
    /// showQuestionSet and triggerGame, and advanced only in processAnswer.
    /// </summary>
    protected int currQustionIdx;

    
    public float delayToStartQuestion = 1f;
    /// <summary>
    /// Seconds passed to Invoke after an answer is processed, before the next question of the set
    /// or before moving on to the next set.
    /// </summary>
    public float delayToNextQuestion = 1f;

    [Space(5)]
    public BackToNative globalQuitInterface;

    [Space(5)]
    [Header("UI Sets")]
    public UIGameHandler m_UIARScanSets;

    [Space(5)]
    [Header("Video Player")]
    public bool m_UseInnerVideoPlayer = false;
    public UnityVideoPlayerManager m_VideoPlayManager;
    /// <summary>
    /// Set currently being answered; a null value is shown as the cleared stage by
    /// prepareToShowNextQuestionSet and setToNextQuestionSet.
    /// </summary>
    protected GameQuestionSet activeQuestionSet;

    /// <summary>
    /// True from showQuestionSet until processAnswer; checkQuitAnswer uses it to decide whether
    /// leaving a capture-ball quest must first be cancelled on the server.
    /// </summary>
    private bool isInAnswering = true;

    private QAGameResult gameResult;

    /// <summary>
    /// Seconds the user had left at timeStampInCountingTimeLeft; FixedUpdate subtracts the whole
    /// seconds elapsed since that stamp.
    /// </summary>
    private int campaignTimeLeft = 0;
    private DateTime timeStampInCountingTimeLeft;
    /// <summary>
    /// Last value shown, so the time text is rewritten only when the whole-second value changes.
    /// </summary>
    private int timeForDisplay = 0;
    /// <summary>
    /// True while the campaign still has time; it gates showing the first set and the per-step
    /// countdown in FixedUpdate.
    /// </summary>
    private bool isAvaiableCampaign = false;
    /// <summary>
    /// The logged-in user's participant record in the active campaign; correct answers add to its
    /// score and it selects which sets are still open.
    /// </summary>
    private CampaignPaticipantUnit mSelfPaticipant;

    /// <summary>
    /// Server-granted answer countdown for capture-ball quests: started in
    /// requestSeverToStartCountDownAnswerTime, ticked in Update, stopped when it reaches zero.
    /// </summary>
    private bool inCountingDown = false;
    private int countDownTime = 0;
    private DateTime countDownStartTime;
    
    /// <summary>
    /// Invoke defers LoadCampaignARDataset by 0.05 seconds, so it runs after Start returns; Invoke
    /// finds the method by name, so renaming it silently breaks the call. The page is cleared
    /// before getQuestionData picks the first stage.
    /// </summary>
    void Start()
    {
        Invoke("LoadCampaignARDataset", 0.05f);
        m_UIARScanSets.setToEmptyPage();
        getQuestionData();
    }

    /// <summary>
    /// Chooses activeQuestionSet and loads the campaign's time budget; a set is shown only if
    /// updateCampaignTimeFromData left isAvaiableCampaign true. With no active campaign it only
    /// logs, and isAvaiableCampaign stays false, so nothing is shown.
    /// </summary>
    private void getQuestionData()
    {
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        if (campaignData.activeCampaignTarget != null)
        {
            this.mSelfPaticipant = campaignData.activeCampaignTarget.getParticipantsByMemberId(StickmenNetwork.Instance.userDataManager.loginedUser.uid);
            if (campaignData.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.Indoor)
            {
                // 打卡模式：顺序获取问题，直到完成当前活动所有问题
                this.activeQuestionSet = campaignData.selectNextAvailableQuestionSet(this.mSelfPaticipant);
            }
            else
            {
                // 外景模式， 根据扫描或者定位获取问题
                int questionIndex = PlatformHelper.GetQuestionIndex();
                // The platform supplies the index, and setQuestionSetByID resolves it for this
                // participant.
                this.activeQuestionSet = campaignData.setQuestionSetByID(questionIndex, this.mSelfPaticipant);
            }
            // May already switch the UI to the expired or times-up stage, in which case the check
            // below skips showing the set.
            updateCampaignTimeFromData();            
        }
        else
        {
            Debug.LogWarning("Error, Campaign info is empty!");
        }

        if(isAvaiableCampaign)
        {
            prepareToShowNextQuestionSet();
        }
    }

    /// <summary>
    /// Chooses how the set is introduced. Indoor shows a transition page whose callback is
    /// showQuestionSet. Outdoor capture-ball shows a transition page whose callback first asks the
    /// server to start the countdown. Any other type shows the set at once. With no set, the
    /// cleared stage is shown.
    /// </summary>
    private void prepareToShowNextQuestionSet()
    {
        if (activeQuestionSet != null)
        {
            StickmenCampaign campaign = StickmenNetwork.Instance.campaignData.activeCampaignTarget;
            if (campaign.campaignType == StickmenCampaign.CampaignType.Indoor)
            {
                m_UIARScanSets.startTransitionPage(activeQuestionSet.OrderID, showQuestionSet, false, 0);
            }
            else if (campaign.campaignType == StickmenCampaign.CampaignType.Outdoor &&
                campaign.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
            {
                if(AchievementManager.Instance != null)
                {
                    // Reaching a capture-ball question counts one step toward the E_BALL
                    // achievement, followed by a custom key-value submit.
                    AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_BALL, 1, AchievementManager.OnAchievementEvent);
                    StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
                }
                // The transition page takes its time-limit settings from question 0 of the set.
                GameQuestion quest = activeQuestionSet.questionList[0];
                m_UIARScanSets.startTransitionPage(activeQuestionSet.OrderID,
                    requestSeverToStartCountDownAnswerTime, quest.hasTimeLimit, quest.timeLimit);
            }
            else
            {
                showQuestionSet();
            }
        }
        else
        {
            m_UIARScanSets.setToQAFinishedStage(StickmenCampaign.CampaignFinishType.Cleared);
        }
    }

    /// <summary>
    /// Asks the server to start the answer countdown. Only a successful request whose JSON has code
    /// 1 starts the local countdown and shows the question. Any other result or code raises
    /// ServerAnswerCountDownError, and the question is not shown.
    /// </summary>
    private void requestSeverToStartCountDownAnswerTime()
    {
        StickmenCampaign campaign = StickmenNetwork.Instance.campaignData.activeCampaignTarget;
        StickmenNetwork.Instance.requestStartCountDownAnswerTime(campaign, 
            (StickmenNetwork.RequestResult result, string content) =>
            {
                bool startCountDownSucceed = false;
                if (result == StickmenNetwork.RequestResult.Succeed)
                {
                    JsonData json = JsonMapper.ToObject(content);
                    if (json != null && json["code"] != null && json["duration"] != null)
                    {
                        int code = json["code"].ValueAsInt();
                        if (code == 1)
                        {
                            startCountDownSucceed = true;
                            // The countdown is measured from when the reply arrives, and Update
                            // compares the current time against this stamp each frame.
                            this.countDownStartTime = System.DateTime.Now;
                            this.inCountingDown = true;
                            this.countDownTime = json["duration"].ValueAsInt();                     
                            showQuestionSet();
                        }
                    }
                }
                if(!startCountDownSucceed)
                {
                    UIManager.SendGameEvent("ServerAnswerCountDownError");
                }
            });
    }

    /// <summary>
    /// Shows question 0 of activeQuestionSet and opens answering. The UI switches to the common or
    /// AR-scan ask stage, and the point value is shown next to the user's current score. If the
    /// question has an intro video, it is resolved to the campaign's local folder and played with
    /// the configured player.
    /// </summary>
    void showQuestionSet()
    {
        this.isInAnswering = true;
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        currQustionIdx = 0;
        GameQuestion activeQuestion = activeQuestionSet.questionList[currQustionIdx];

        if (activeQuestion.m_Type == GameQuestion.QuestType.CommonQA)
        {
            m_UIARScanSets.setToCommonAskStage(campaignData.activeCampaignTarget, activeQuestion);
        }
        else if (activeQuestion.m_Type == GameQuestion.QuestType.AR_Scan)
        {
            m_UIARScanSets.setToARScanAskStage(campaignData.activeCampaignTarget, activeQuestion);
        }
        // Progress reads as OrderID out of the campaign's total number of sets, e.g. set 3 of 10.
        m_UIARScanSets.setQuestionOrder(activeQuestionSet.OrderID, campaignData.questionList.Count);
        int score = activeQuestion.score;
        if (campaignData.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.Outdoor &&
            campaignData.activeCampaignTarget.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            // Capture-ball campaigns replace the question's own score with the platform's
            // per-campaign value, the same rule processAnswer uses when awarding points.
            score = PlatformHelper.GetCaptureBallScore(campaignData.activeCampaignTarget.campaignUID);
        }
        m_UIARScanSets.setQuestionScore(score, this.mSelfPaticipant.score);

        if (activeQuestion.hasVideo)
        {
            string path = StickmenNetwork.GetLocalCampaignPath(StickmenNetwork.Instance.campaignData.activeCampaignTarget, activeQuestion.introVideoLink);
            if (m_UseInnerVideoPlayer)
            {
                // The inner player plays in portrait with a 1.75 aspect, and AR processing stays
                // off during playback.
                m_VideoPlayManager.doPlayVideo(
                    path: path, 
                    orientation: ScreenOrientation.Portrait, 
                    aspect: 1.75f, 
                    processAR: false, 
                    useIndieOrientationControl: false);
            }
            else
            {
                // The external full-screen player is asked for landscape; OnApplicationPause
                // restores the orientation when the app resumes.
                ScreenOrientation mode = ScreenOrientation.LandscapeLeft;
                GlobalVideoPlayerHelper.RequestPlayFullScreenVideo(path, mode);
            }
        }
    }

    /// <summary>
    /// Reached when the indoor flow finds no further available set.
    /// </summary>
    void setAllQuestionSetFinished()
    {
        m_UIARScanSets.setToQAFinishedStage(StickmenCampaign.CampaignFinishType.Cleared);
    }

    /// <summary>
    /// Restarts at the first question of the current set without redoing the set-level display;
    /// QAGameManager forwards its own triggerGame here.
    /// </summary>
    public void triggerGame()
    {
        currQustionIdx = 0;
        switchToNextQuestion();
    }

    /// <summary>
    /// Called by the ARQuestionImageTarget components that ConfigTrackable attaches. A detection
    /// counts as a correct answer only when the current set's first question is an AR scan and the
    /// name matches its arName; other detections are ignored.
    /// </summary>
    public void onFoundARTarget(string arIdName)
    {
        if(activeQuestionSet != null && activeQuestionSet.questionList[0].m_Type == GameQuestion.QuestType.AR_Scan)
        {
            if(activeQuestionSet.questionList[0].scanInfo.arName == arIdName)
            {                
                syncAnswerWithServer(true);
            }
        }
    }

    /// <summary>
    /// Shows the ask stage for the question at currQustionIdx. processAnswer invokes it by name
    /// after a delay, so renaming it breaks that call. An index past the end only logs a warning.
    /// </summary>
    public void switchToNextQuestion()
    {        
        if (currQustionIdx < activeQuestionSet.questionList.Count)
        {
            CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
            GameQuestion activeQuestion = activeQuestionSet.questionList[currQustionIdx];

            if (activeQuestion.m_Type == GameQuestion.QuestType.CommonQA)
            {
                m_UIARScanSets.setToCommonAskStage(campaignData.activeCampaignTarget, activeQuestion);
            }
            else if (activeQuestion.m_Type == GameQuestion.QuestType.AR_Scan)
            {
                m_UIARScanSets.setToARScanAskStage(campaignData.activeCampaignTarget, activeQuestion);
            }
        }
        else
        {
            Debug.LogWarning("No More Quest.");
        }
    }

    /// <summary>
    /// Reads the selected option indexes from the answer area. An empty selection fails the submit
    /// and raises QuestAnserEmpty without contacting the server.
    /// </summary>
    public void onSubmitUserAnswer()
    {         
        HashSet<int> userAnswers = m_UIARScanSets.areaAutosizer.getUserAnswers();
        if (userAnswers.Count == 0)
        {
            m_UIARScanSets.onSubmitCommonQAFailed();
            m_UIARScanSets.onUIGameEvent("QuestAnserEmpty");
        }
        else 
        {
            // Submitting is blocked before the check and the server call, and it is reopened
            // through onSubmitCommonQAFailed if the server reports a failure.
            m_UIARScanSets.forbidSubmitAnswer();
            // Correctness is judged locally by checkAnswer; the server only receives the resulting
            // boolean.
            bool isCorrect = activeQuestionSet.questionList[currQustionIdx].checkAnswer(userAnswers);
            syncAnswerWithServer(isCorrect);
        }
    }

    /// <summary>
    /// Reports the locally judged result. Capture-ball campaigns use the capture-ball endpoint and
    /// onProcessCaptureBallQuestionCallback; all other campaigns use OnServerCheckQuestionAnswer
    /// with the set's questionUID.
    /// </summary>
    private void syncAnswerWithServer(bool correct)
    {
        StickmenCampaign campaign = StickmenNetwork.Instance.campaignData.activeCampaignTarget;
        if (campaign.campaignType == StickmenCampaign.CampaignType.Outdoor &&
            campaign.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            StickmenNetwork.Instance.onSubmitAnswerForCaptureBall(campaign, correct, onProcessCaptureBallQuestionCallback);
        }
        else
        {
            StickmenNetwork.Instance.OnServerCheckQuestionAnswer(
                activeQuestionSet.questionUID, correct,
                (GameQuestionSet.ServerCheckState state, int theNewTimeLeft) =>
                {
                    CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
                    // Both ProcessSucceed and Answered go on to processAnswer. Only ProcessSucceed
                    // adds achievement progress. Answered raises a repeat notice for solo
                    // campaigns, or a teammate notice for team campaigns.
                    if (state == GameQuestionSet.ServerCheckState.ProcessSucceed ||
                        state == GameQuestionSet.ServerCheckState.Answered)
                    {
                        if (state == GameQuestionSet.ServerCheckState.ProcessSucceed)
                        {
                            if (AchievementManager.Instance != null)
                            {
                                AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_QA, 1, AchievementManager.OnAchievementEvent);
                                StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
                            }
                        }
                        else if (state == GameQuestionSet.ServerCheckState.Answered)
                        {
                            if (campaignData.activeCampaignTarget.teamType == StickmenCampaign.CampaignTeamType.None)
                            {
                                UIManager.SendGameEvent("ServerAnswerRepeatedProcess");
                            }
                            else
                            {
                                UIManager.SendGameEvent("ServerAnswerByTeammate");
                            }
                        }
                        processAnswer(currQustionIdx, correct);
                        // Only a non-negative time-left replaces the campaign's remaining time;
                        // the local countdown is then reloaded from the campaign data.
                        if (theNewTimeLeft >= 0)
                        {
                            campaignData.activeCampaignTarget.setCampaignLeftTime(theNewTimeLeft);
                            updateCampaignTimeFromData();
                        }
                    }
                    else
                    {
                        // Each failure ends with onSubmitCommonQAFailed, including states not
                        // listed here, and processAnswer is not called.
                        switch (state)
                        {
                            case GameQuestionSet.ServerCheckState.ErrorState:
                                UIManager.SendGameEvent("QuestUnknownError");
                                break;
                            case GameQuestionSet.ServerCheckState.Expired:
                                UIManager.SendGameEvent("QuestExpired");
                                break;
                            case GameQuestionSet.ServerCheckState.InvalidCampaign:
                                UIManager.SendGameEvent("QuestIfInvalidCampaign");
                                break;
                            case GameQuestionSet.ServerCheckState.NotInCampaign:
                                UIManager.SendGameEvent("QuestUserNotInCampaign");
                                break;
                        }
                        m_UIARScanSets.onSubmitCommonQAFailed();
                    }
                });
        }
    }

    /// <summary>
    /// Only Succeed adds achievement progress and processes the answer. Expired, limit-expired and
    /// any other state raise an event and call onSubmitCommonQAFailed, so isInAnswering stays true.
    /// </summary>
    private void onProcessCaptureBallQuestionCallback(GameQuestionSet.CaptureBallCheckState state, bool correct)
    {
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        if (state == GameQuestionSet.CaptureBallCheckState.Succeed)
        {
            if(AchievementManager.Instance)
            {
                AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_QA, 1, AchievementManager.OnAchievementEvent);
                StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
            }
            processAnswer(currQustionIdx, correct);
        }
        else
        {
            switch (state)
            {
                case GameQuestionSet.CaptureBallCheckState.Expired:
                    UIManager.SendGameEvent("QuestExpired");
                    break;
                case GameQuestionSet.CaptureBallCheckState.QuestLimitExpired:
                    UIManager.SendGameEvent("QuestLimitExpired");
                    break;
                default:
                    UIManager.SendGameEvent("QuestUnknownError");
                    break;
            }
            m_UIARScanSets.onSubmitCommonQAFailed();
        }
    }

    /// <summary>
    /// Closes answering and shows the answered stage (common) or the scan-finished stage (AR). A
    /// correct answer adds the question's score, or the capture-ball score, to the participant and
    /// the display. A mismatched index only logs, but the advance step below still runs.
    /// </summary>
    void processAnswer(int index, bool correct)
    {
        this.isInAnswering = false;
        if (index == currQustionIdx)
        {
            GameQuestion.QuestType qType = activeQuestionSet.questionList[currQustionIdx].m_Type;
            if (qType == GameQuestion.QuestType.CommonQA)
            {
                m_UIARScanSets.setToAnsweredStage(correct);
            }
            else if (qType == GameQuestion.QuestType.AR_Scan)
            {
                m_UIARScanSets.setToARScanFinishedStage();
            }            

            if (correct)
            {                
                int wonScore = activeQuestionSet.questionList[currQustionIdx].score;
                CampaignDataSet data = StickmenNetwork.Instance.campaignData;
                if (data.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.Outdoor &&
                    data.activeCampaignTarget.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
                {
                    wonScore = PlatformHelper.GetCaptureBallScore(data.activeCampaignTarget.campaignUID);
                }

                this.mSelfPaticipant.addScore(wonScore);
                m_UIARScanSets.setQuestionScore(wonScore, this.mSelfPaticipant.score);
            }            
        }
        else
        {
            Debug.LogWarning("Error Answer callback , answer index is:"+index+" Qus Index:"+currQustionIdx);
        }

        // Example: with 3 questions and currQustionIdx 1, index 2 comes next and is shown after
        // delayToNextQuestion; once index 2 is answered, the set is finished.
        if (currQustionIdx + 1 < activeQuestionSet.questionList.Count)
        {
            currQustionIdx++;
            Invoke("switchToNextQuestion", delayToNextQuestion);
        }
        else
        {
            // final
            CampaignDataSet data = StickmenNetwork.Instance.campaignData;

            // Capture-ball results get no_retract false, and every other quest node type gets
            // true.
            bool effect_history = (data.activeCampaignTarget.questNodeType != StickmenCampaign.QuestNodeType.DM_Capture);

            // The score field holds 1 or 0 and reflects only the correctness of the last question
            // in the set.
            gameResult = new QAGameResult(activeQuestionSet.campaignUID, activeQuestionSet.questionUID, correct ? 1 : 0, effect_history);
            // Capture-ball sets are marked processed only when answered correctly; other types are
            // marked processed whether right or wrong.
            if (data.activeCampaignTarget.questNodeType != StickmenCampaign.QuestNodeType.DM_Capture ||
                (data.activeCampaignTarget.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture && correct))
            {
                activeQuestionSet.setAnswerProcessed(gameResult, this.mSelfPaticipant);
            }            
            
            // Invoked by name, so renaming setToNextQuestionSet breaks the move to the next set.
            Invoke("setToNextQuestionSet", delayToNextQuestion);
        }
    }
    
    /// <summary>
    /// Outdoor campaigns end the scene after one set: the campaign data goes to the native side as
    /// JSON, the QA_Game scene is reported finished, and the transition scene loads. Indoor
    /// campaigns show the next available set directly, without a transition page, or the cleared
    /// stage when none remain.
    /// </summary>
    private void setToNextQuestionSet()
    {
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        if(campaignData.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.Outdoor)
        {
            PlatformHelper.SetCampaignInfo(StickmenNetwork.Instance.campaignData.ToNativeInteractiveJsonString());
            NativeInteractive.SetUnitySceneFinish(NativeInteractive.InnerSceneType.QA_Game);
            UnityEngine.SceneManagement.SceneManager.LoadScene(GlobalSettings.UNITY_TRANSITION_SCENE);
        }
        else if(campaignData.activeCampaignTarget.campaignType == StickmenCampaign.CampaignType.Indoor)
        {
            CampaignDataSet data = StickmenNetwork.Instance.campaignData;
            activeQuestionSet = data.selectNextAvailableQuestionSet(this.mSelfPaticipant);
            if (activeQuestionSet != null)
            {
                showQuestionSet();
            }
            else
            {
                setAllQuestionSetFinished();
            }
        }
    }

    /// <summary>
    /// Searches persistentDataPath recursively for files ending in .mp4, in any letter case. It
    /// plays the first in the listing with the same player choice as showQuestionSet, and does
    /// nothing if none are found.
    /// </summary>
    void DebugPlayVideoFullscreen()
    {
        List<FileInfo> files = new List<FileInfo>();
        string path = Application.persistentDataPath + "/";

        if (Directory.Exists(path))
        {
            DirectoryInfo theDir = new DirectoryInfo(path);
            FileInfo[] selFiles = theDir.GetFiles("*", SearchOption.AllDirectories);
            foreach (FileInfo file in selFiles)
            {
                if (file.Name.ToLower().EndsWith(".mp4"))
                {
                    files.Add(file);
                }
            }
        }

        if (files != null && files.Count > 0)
        {
            string selPath = files[0].FullName;
            // Backslashes become forward slashes, so the player receives a uniform path on any
            // platform.
            selPath = selPath.Replace('\\', '/');
            if (m_UseInnerVideoPlayer)
            {
                m_VideoPlayManager.doPlayVideo(
                    path: selPath,
                    orientation: ScreenOrientation.Portrait,
                    aspect: 1.75f,
                    processAR: false,
                    useIndieOrientationControl: false);
            }
            else
            {
                ScreenOrientation mode = ScreenOrientation.LandscapeLeft;
                GlobalVideoPlayerHelper.RequestPlayFullScreenVideo(selPath, mode);
            }
        }
    }

    /// <summary>
    /// Acts only on resume, and only when the external full-screen player is in use.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(m_UseInnerVideoPlayer == false && pauseStatus == false)
        {
            GlobalVideoPlayerHelper.RestoreOrientation();
        }
    }

    /// <summary>
    /// Swaps the campaign's own dataset in for every active one. All datasets are deactivated, the
    /// tracker is stopped, the campaign XML is loaded from its absolute local path and activated,
    /// and the tracker is restarted. If the campaign has no scan info or either file name is empty,
    /// the tracker is left untouched. A failed load only logs, and the tracker restarts with
    /// nothing activated.
    /// </summary>
    private void LoadCampaignARDataset()
    {
        string ardata_path = string.Empty;
        string ardata_xml = string.Empty;
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        if (campaignData.activeCampaignTarget != null && campaignData.activeCampaignTarget.scanInfo != null)
        {
            ardata_path = campaignData.activeCampaignTarget.scanInfo.dataFile;
            ardata_xml = campaignData.activeCampaignTarget.scanInfo.xmlFile;
        }
        if (!string.IsNullOrEmpty(ardata_path) && !string.IsNullOrEmpty(ardata_xml))
        {
            // Only the XML file's path is passed to Load; dataFile only has to be non-empty.
            string xmlPath = StickmenNetwork.GetLocalCampaignPath(campaignData.activeCampaignTarget, ardata_xml);

            ObjectTracker ot = TrackerManager.Instance.GetTracker<ObjectTracker>();
            IEnumerable<DataSet> dss = ot.GetDataSets();
            foreach (DataSet ds in dss)
            {
                ot.DeactivateDataSet(ds);
            }
            ot.Stop();
            DataSet ardata = ot.CreateDataSet();
            if (ardata.Load(xmlPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                Debug.Log("Dataset loaded: " + xmlPath);
                ot.ActivateDataSet(ardata);
            }
            else
            {
                Debug.LogWarning("Dataset failed to load: " + xmlPath);
            }
            ot.Start();
        }

        // Runs whether or not a dataset was loaded, so trackables that already exist still get
        // linked.
        ConfigTrackable();
    }

    /// <summary>
    /// Links each trackable whose name matches the arName of an AR-scan set's first question. The
    /// object is renamed to the friendly name and gets an ARQuestionImageTarget, wired back to this
    /// game, plus a TurnOffBehaviour. Only question 0 of each set is checked, and nothing happens
    /// without an active campaign.
    /// </summary>
    private void ConfigTrackable()
    {        
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        if (campaignData.activeCampaignTarget == null)
            return;

        IEnumerable<TrackableBehaviour> tbs = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (TrackableBehaviour tb in tbs)
        {
            foreach (GameQuestionSet set in campaignData.questionList)
            {
                if (set.questionList[0].m_Type == GameQuestion.QuestType.AR_Scan)
                {
                    if (tb.TrackableName == set.questionList[0].scanInfo.arName)
                    {
                        tb.gameObject.name = set.questionList[0].scanInfo.friendlyName;
                        ARQuestionImageTarget arq = tb.gameObject.AddComponent<ARQuestionImageTarget>();
                        tb.gameObject.AddComponent<TurnOffBehaviour>();
                        arq.arIdName = set.questionList[0].scanInfo.arName;
                        arq.m_GameManager = this;                        
                    }
                }
            }
        } 
    }

    /// <summary>
    /// Left seconds are duration minus whole elapsed seconds, e.g. 60 started 12.7 s ago gives 48.
    /// The raw value, which may be negative, is shown first. At zero or below the countdown stops,
    /// CountDownExpired is raised once, and the display is set to 0.
    /// </summary>
    void Update()
    {
        if(inCountingDown)
        {
            DateTime now = System.DateTime.Now;
            TimeSpan span = now - this.countDownStartTime;
            int leftSeconds = this.countDownTime - (int)span.TotalSeconds;
            m_UIARScanSets.setCountDown(leftSeconds);
            leftSeconds = Math.Max(0, leftSeconds);
            if (leftSeconds <= 0)
            {
                inCountingDown = false;
                UIManager.SendGameEvent("CountDownExpired");
                m_UIARScanSets.setCountDown(0);
            }
        }
    }

    /// <summary>
    /// Remaining time is campaignTimeLeft minus the whole seconds since the stamp, floored at 0,
    /// e.g. 300 stamped 75.4 s ago gives 225. Reaching 0 clears isAvaiableCampaign, which stops
    /// this block and shows times-up once.
    /// </summary>
    void FixedUpdate()
    {
        if(isAvaiableCampaign)
        {
            TimeSpan span = System.DateTime.Now - this.timeStampInCountingTimeLeft;
            int secondsFromStamp = (int)span.TotalSeconds;

            int theTime = Mathf.Max(campaignTimeLeft - secondsFromStamp, 0);
            if (theTime != timeForDisplay)
            {
                timeForDisplay = theTime;
                m_UIARScanSets.setTimeLeft(
                    SolvatiaServerTimeUtils.ConvertToDisplayTime(timeForDisplay));
            }
            isAvaiableCampaign = timeForDisplay > 0;
            if (!isAvaiableCampaign)
            {
                setCampaignTimesUp();
            }
        }
    }

    /// <summary>
    /// Reloads the time budget and its stamp from the active campaign. A Finished campaign shows
    /// expired whatever the time, and a negative time shows times-up. Zero stays available here,
    /// and FixedUpdate turns it into times-up on its next step.
    /// </summary>
    private void updateCampaignTimeFromData()
    {
        CampaignDataSet campaignData = StickmenNetwork.Instance.campaignData;
        campaignTimeLeft = campaignData.activeCampaignTarget.userTimeLeft;
        timeStampInCountingTimeLeft = campaignData.activeCampaignTarget.timeStampOfStartCountingTimeLeft;
        isAvaiableCampaign = campaignTimeLeft >= 0;
        if(campaignData.activeCampaignTarget.campaignState == StickmenCampaign.CampaignState.Finished)
        {
            isAvaiableCampaign = false;
            setCampaignExipred();
        }
        else if(!isAvaiableCampaign)
        {
            setCampaignTimesUp();
        }
    }

    /// <summary>
    /// Shows zero time together with the expired state.
    /// </summary>
    private void setCampaignExipred()
    {
        m_UIARScanSets.setTimeLeft(SolvatiaServerTimeUtils.ConvertToDisplayTime(0));
        m_UIARScanSets.setCampaignExpired();
    }

    /// <summary>
    /// Shows zero time together with the times-up state.
    /// </summary>
    private void setCampaignTimesUp()
    {
        m_UIARScanSets.setTimeLeft(SolvatiaServerTimeUtils.ConvertToDisplayTime(0));
        m_UIARScanSets.setCampaignTimesUp();
    }

    /// <summary>
    /// Quitting during an open capture-ball question first cancels the quest on the server, with
    /// quitScene as the callback, so the scene is left only after the reply. In every other case
    /// quitScene runs at once with a success result.
    /// </summary>
    public void checkQuitAnswer()
    {
        bool needProcessCaptureCancel = false;
        StickmenCampaign campaign = StickmenNetwork.Instance.campaignData.activeCampaignTarget;
        if (campaign.campaignType == StickmenCampaign.CampaignType.Outdoor &&
            campaign.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture &&
            this.isInAnswering)
        {
            needProcessCaptureCancel = true;
            StickmenNetwork.Instance.onCancelCaptureBallQuest(campaign, quitScene);
        }
        if(!needProcessCaptureCancel)
        {
            quitScene(StickmenNetwork.RequestResult.Succeed, null);
        }
    }

    /// <summary>
    /// Its parameters match the network callback and are ignored.
    /// </summary>
    private void quitScene(StickmenNetwork.RequestResult resultCode, string content)
    {
        globalQuitInterface.SwitchToNativeUI();
    }
    
}
