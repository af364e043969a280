/*
 * Drives one game screen through a small stage machine: a cleared page, an AR flow (ask, then
 * finding, then finished), a question flow (ask, then answered), and a finish page with a
 * leaderboard. Each stage setter turns the canvas pages on or off so that at most one of the AR,
 * question or finish pages shows. The finding, finished and answered steps act only when m_Stage
 * holds the step before, so they must be called in that order. Entering AR finding starts Vuforia
 * tracking and the camera, and the AR finished step and the question ask stage stop them. A
 * transition overlay counts whole seconds down in Update and then runs a callback, and a coroutine
 * loads the question thumbnail from a local file to fit a size box.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using UnityEngine.UI;


public class UIGameHandler : MonoBehaviour {

	/// <summary>
	/// Stages recorded in m_Stage; setToARScanFindingStage, setToARScanFinishedStage and
	/// setToAnsweredStage check it before acting, and setToQAFinishedStage leaves it unchanged.
	/// </summary>
	public enum UIStage
	{
		Clear,
		AR_Ask,
		AR_Finding,
		AR_Find_Finish,
		QA_Ask,
		QA_Answered
	}


	#region Runtime Data

	private UIStage m_Stage;

	#endregion

	#region Attributes

	[Space(5), Header("Stage Page")]
	public GameObject gameCanvas;
	public GameObject scanCanvasPage;
	[Space(5)]
	public GameObject arCanvasPage;
	public GameObject qaCanvasPage;
    public GameObject finishCanvasPage;

	[Space(15), Header("AR Scan Relate")]

	public Text tipWords;
	public string askTip;
	public string foundTip;
	public Image backgroundImg;
	public Image targetImg;
	public Image imgMask;
	public Image correctDenote;
	public GameObject findButton;
	public GameObject quitButton;

	/// <summary>
	/// Width and height of the box the loaded thumbnail is fitted into, keeping its aspect ratio;
	/// see asyncLoadImage.
	/// </summary>
	public Vector2 targetImageSizeConstraint = new Vector2(900, 700);

	[Space(15), Header("QA Relate")]
	public GameObject m_GameUIGroups;
	public QuestionAreaAutoSize areaAutosizer;
	public Sprite sprCorrect;
	public Sprite sprIncorrect;
	public Image qaCorrectDenote;

	[Space(5), Header("Question Stage")]
	public GameObject uiBeginNotify;
	public GameObject uiMainQuestion;
    public Button uiQASubmitButton;
    public Text uiQuestScore;
	public Text uiUserTotalScore;
	public Text uiQuestOrder;
	public Text uiQuestCountDown;
	public GameObject uiScorePad;
	public GameObject uiQuestOrderGroup;
	public GameObject uiLeaderboard;

	[Space(5), Header("Campaign Info")]
	public Text uiCampaignLeftTime;
	public Text uiFinishText;
	public string txtFinishWordExipred;
	public string txtFinishWordCleard;
	public string txtFinishWordTimesUp;
	public string txtWaitForStart;


	[Space(5), Header("Transition Mask")]
	public GameObject uiTransitionMaskPage;
	public Text uiTraisionNextTitle;
	public Text uiTransitionCountdown;
	/// <summary>
	/// Length of the transition countdown in whole seconds; m_InUITraisionCountDown is the number
	/// on screen and m_CurrentTraisionCount the remaining time in seconds as a float.
	/// </summary>
	public int m_TraisionCount = 3;
	public int m_InUITraisionCountDown = 3;
	private float m_CurrentTraisionCount;
	private bool m_InQuestTransition;
    private UnityEngine.Events.UnityAction m_TransitionCallback;

	[Space(5), Header("Leaderboard")]
	public UILeaderboardManager m_LeadboardManager;

	#endregion

	void Awake()
	{
		// With a count of zero the overlay would close on its first frame, so the transition
		// always runs at least one second.
		if (m_TraisionCount <= 0)
			m_TraisionCount = 1;
	}

	#region Page Control

	/// <summary>
	/// Keeps the game canvas but hides every page, and restores the score pad and order group that
	/// the finish page hides.
	/// </summary>
	public void setToEmptyPage()
	{
		m_Stage = UIStage.Clear;

		gameCanvas.SetActive (true);
		scanCanvasPage.SetActive (false);

		arCanvasPage.SetActive (false);
		qaCanvasPage.SetActive (false);
		finishCanvasPage.SetActive (false);

		uiScorePad.SetActive (true);
		uiQuestOrderGroup.SetActive (true);
		uiLeaderboard.SetActive (false);
		uiQuestCountDown.enabled = false;
	}

	public void setCountDown(int countDown)
	{
		uiQuestCountDown.text = countDown.ToString ();
	}

	#region AR Pages

	public void setToARScanAskStage(StickmenCampaign cpn, GameQuestion question)
	{
		m_Stage = UIStage.AR_Ask;

		gameCanvas.SetActive (true);
		scanCanvasPage.SetActive (false);

		arCanvasPage.SetActive (true);
		qaCanvasPage.SetActive (false);
        finishCanvasPage.SetActive (false);

		tipWords.text = askTip;
		correctDenote.enabled = false;
		imgMask.enabled = false;

		// OutdoorRelation
		if(cpn.campaignType == StickmenCampaign.CampaignType.Outdoor && cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
		{
			// The countdown label is set only for outdoor DM_Capture campaigns; otherwise it keeps
			// its earlier state, which setToEmptyPage turns off.
			uiQuestCountDown.enabled = question.hasTimeLimit;
			uiQuestCountDown.text = question.timeLimit.ToString ();
		}

		// The image loads in a coroutine, so the page appears first and targetImg shows its
		// previous sprite until the load ends.
		if(question.imgThumbnail != null)
		{
			string imgPath = StickmenNetwork.GetLocalCampaignPath(cpn, question.imgThumbnail);
			StartCoroutine (asyncLoadImage (imgPath));
		}

		findButton.SetActive (true);
	}

	public void setToARScanFindingStage()
	{
		// Ignored unless the stage is AR_Ask, so a repeated or out-of-order call changes nothing;
		// the game canvas is hidden so only the scan page shows over the camera.
		if (m_Stage == UIStage.AR_Ask)
		{
			m_Stage = UIStage.AR_Finding;

			gameCanvas.SetActive (false);
			arCanvasPage.SetActive (false);

			scanCanvasPage.SetActive (true);
			qaCanvasPage.SetActive (false);
            finishCanvasPage.SetActive (false);

            EnableVuforia();
        }
	}

	public void setToARScanFinishedStage()
	{
		// Acts only after setToARScanFindingStage, and resets the page to show the found tip and
		// correct mark with the find button hidden.
		if (m_Stage == UIStage.AR_Finding)
		{
			m_Stage = UIStage.AR_Find_Finish;

			gameCanvas.SetActive (true);
			arCanvasPage.SetActive (true);
			scanCanvasPage.SetActive (false);
			qaCanvasPage.SetActive (false);
            finishCanvasPage.SetActive (false);

			correctDenote.enabled = true;
			tipWords.text = foundTip;
			imgMask.enabled = true;
			findButton.SetActive (false);

            DisableVuforia();
        }
	}

	#endregion


	#region	QA Pages

	public void setToCommonAskStage(StickmenCampaign cpn, GameQuestion selectedQuestion)
	{
		m_Stage = UIStage.QA_Ask;

		gameCanvas.SetActive (true);
		scanCanvasPage.SetActive (false);

		arCanvasPage.SetActive (false);
		qaCanvasPage.SetActive (true);
        finishCanvasPage.SetActive (false);

		// Hides the mark left by a previous answer before the new question is filled in.
		qaCorrectDenote.enabled = false;

		// OutdoorRelation
		if(cpn.campaignType == StickmenCampaign.CampaignType.Outdoor && cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
		{
			uiQuestCountDown.enabled = selectedQuestion.hasTimeLimit;
			uiQuestCountDown.text = selectedQuestion.timeLimit.ToString ();
		}

		uiBeginNotify.SetActive (false);
		uiMainQuestion.SetActive (true);
        uiQASubmitButton.interactable = true;

		areaAutosizer.setGameQuestionOnUI (selectedQuestion);
        // Stops tracking even if it never started, so reaching the question page from any stage
        // leaves the camera off.
        DisableVuforia();
    }

	/// <summary>
	/// Makes submit usable again after a failed submission; forbidSubmitAnswer is its counterpart
	/// and turns the button off.
	/// </summary>
	public void onSubmitCommonQAFailed()
	{
        uiQASubmitButton.interactable = true;
    }

    public void forbidSubmitAnswer()
	{
        uiQASubmitButton.interactable = false;
    }

	public void setToAnsweredStage(bool correct)
	{
		// Acts only once per question: after the first call the stage is QA_Answered, so later
		// calls are ignored until setToCommonAskStage runs again.
		if (m_Stage == UIStage.QA_Ask)
		{
			m_Stage = UIStage.QA_Answered;

			uiQASubmitButton.interactable = false;

			// Unity's object-to-bool check, so an unassigned or destroyed image skips the mark.
			if (qaCorrectDenote)
			{
				qaCorrectDenote.sprite = correct ? sprCorrect : sprIncorrect;
				qaCorrectDenote.enabled = true;
			}
		}
	}

	public void setToQAFinishedStage(StickmenCampaign.CampaignFinishType finishType)
	{
		// A finish type without a case leaves the text as it was; the pages below change for every
		// type.
		switch (finishType) {
		case StickmenCampaign.CampaignFinishType.NotStartYet:
			uiFinishText.text = txtWaitForStart;
			break;
		case StickmenCampaign.CampaignFinishType.Expired:
			uiFinishText.text = txtFinishWordExipred;
			break;
		case StickmenCampaign.CampaignFinishType.Cleared:
			uiFinishText.text = txtFinishWordCleard;
			break;
		case StickmenCampaign.CampaignFinishType.TimesUp:
			uiFinishText.text = txtFinishWordTimesUp;
			break;
		default:
			break;
		}

		gameCanvas.SetActive (true);
		scanCanvasPage.SetActive (false);

		arCanvasPage.SetActive (false);
		qaCanvasPage.SetActive (false);
        finishCanvasPage.SetActive (true);

		uiScorePad.SetActive (false);
		uiQuestOrderGroup.SetActive (false);
		uiLeaderboard.SetActive (true);

		showLeaderboard ();
    }

	public void showLeaderboard()
	{
		// The rank list is for the active campaign target held by the StickmenNetwork singleton.
		m_LeadboardManager.showRankList (StickmenNetwork.Instance.campaignData.activeCampaignTarget);
	}

    #endregion


    #endregion

    #region Text Infomation

    public void setTimeLeft(string content)
	{
		uiCampaignLeftTime.text = content;
	}

	public void setQuestionScore(int questScore, int totalScore)
	{
		uiQuestScore.text = questScore.ToString ();
		uiUserTotalScore.text = totalScore.ToString ();
	}

	public void setQuestionOrder(int order, int totalCount)
	{
		// For example order 3 of 10 shows "3 / 10".
		uiQuestOrder.text = order +  " / " + totalCount;
	}

    #endregion

    #region Commands

    public void setCampaignExpired()
	{
        setToQAFinishedStage (StickmenCampaign.CampaignFinishType.Expired);
    }

    public void setCampaignTimesUp()
	{
        setToQAFinishedStage (StickmenCampaign.CampaignFinishType.TimesUp);
    }

    #endregion

    #region Vuforia

    public void EnableVuforia()
    {
        // FindObjectsOfType returns only active objects, so trackables on inactive objects keep
        // their state.
        TrackableBehaviour[] tbs = FindObjectsOfType<TrackableBehaviour>();
        foreach (TrackableBehaviour tb in tbs)
        {
            tb.enabled = true;
        }

        CameraDevice.Instance.Start();
        VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);
    }

    public void DisableVuforia()
    {
        TrackableBehaviour[] tbs = FindObjectsOfType<TrackableBehaviour>();
        foreach (TrackableBehaviour tb in tbs)
        {
            tb.enabled = false;
        }

        CameraDevice.Instance.Stop();
        VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
    }
    #endregion

    private IEnumerator asyncLoadImage(string url)
	{
		// The local path gets a file URL prefix, and the yield waits until the load ends.
		string wwwPath = "file:///" + url;
		WWW www = new WWW(wwwPath);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			Texture2D t2d = www.texture;
			// Reuses the current sprite's pivot, so targetImg must already hold a sprite.
			Sprite newSpr = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), targetImg.sprite.pivot);

			targetImg.sprite = newSpr;

			Vector2 adjSize = targetImageSizeConstraint;

			// Compares the image's height/width ratio with the box's; with a 900 by 700 box
			// (0.778), a 1600 by 900 image (0.5625) keeps width 900 and gets height 506.25, while
			// a 600 by 800 image (1.333) keeps height 700 and gets width 525.
			if( ((float)t2d.height/(float)t2d.width) < (targetImageSizeConstraint.y/targetImageSizeConstraint.x))
			{
				// we use height size
				adjSize.y = targetImageSizeConstraint.x * ((float)t2d.height/(float)t2d.width);
			}
			else
			{
				adjSize.x = targetImageSizeConstraint.y / ((float)t2d.height/(float)t2d.width);
			}

			RectTransform rt = targetImg.GetComponent<RectTransform>();
			rt.sizeDelta = adjSize;
		}

		// Runs whether or not the load failed, and a failed load leaves the sprite and size as
		// they were.
		www.Dispose();
	}

	#region Game Event Callback

	/// <summary>
	/// Maps event codes to fixed notification texts, all shown through the same
	/// StickmenNotification call; two server codes share one text and unknown codes do nothing.
	/// </summary>
	public void onUIGameEvent(string info)
	{
		switch (info) {
		case "QuestLimitExpired":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"答题时限已过", null);
			break;
		case "QuestExpired":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"问题已过期", null);
			break;
		case "QuestUnknownError":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"提交出现未知错误", null);
			break;
		case "ServerAnswerRepeatedProcess":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"该问题已被回答", null);
			break;
		case "ServerAnswerByTeammate":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"该问题已被回答", null);
			break;
		case "QuestIfInvalidCampaign":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"无效活动", null);
			break;
		case "QuestUserNotInCampaign":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5,false,string.Empty,"活动访问权限错误", null);
			break;
		case "QuestAnserEmpty":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5, false, string.Empty, "请选择答案项", null);
			break;
		case "ServerAnswerCountDownError":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5, false, string.Empty, "服务器倒计时同步错误", null);
			break;
		case "CountDownExpired":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5, false, string.Empty, "回答已超时", null);
			break;
		case "SaveProfileFailed":
			DoozyUI.UIManager.ShowNotification( "StickmenNotification", 5, false, string.Empty, "更新个人资料失败", null);
			break;
		default:
			break;
		}
	}

	#endregion

	#region Transition Page

	/// <summary>
	/// Replaces any callback still pending; the overlay always counts m_TraisionCount seconds, and
	/// countDownTime only feeds the title text.
	/// </summary>
	public void startTransitionPage(int questOrder, UnityEngine.Events.UnityAction callback, bool countDownMode, int countDownTime)
	{
		m_TransitionCallback = callback;

		uiTransitionMaskPage.SetActive(true);
		m_CurrentTraisionCount = m_InUITraisionCountDown = m_TraisionCount;

		m_InQuestTransition = true;

		uiTransitionCountdown.text = m_InUITraisionCountDown.ToString();

		if (countDownMode)
		{
			uiTraisionNextTitle.text = string.Format("{0}秒限时答题", countDownTime);
		}
		else
		{
			// Outside countdown mode the title holds the question order as WyChineseNumber writes
			// it.
			string ordName = WyChineseNumber.GetNumberFrom0To99(questOrder);
			uiTraisionNextTitle.text = string.Format("进入第{0}题", ordName);
		}

	}

	/// <summary>
	/// The flag is cleared and the overlay hidden before the callback runs; the callback must not
	/// be null.
	/// </summary>
	void finishTransitionPage()
	{
		m_InQuestTransition = false;

		uiTransitionMaskPage.SetActive(false);

        m_TransitionCallback.Invoke ();
        m_TransitionCallback = null;
	}

	/// <summary>
	/// With a count of 3, the displayed 3 holds while the float is at or above 2, then drops to 2
	/// and 1, and when the float goes below 0 it reaches 0 and the overlay closes after about three
	/// seconds. It drops at most one step per frame, so a long frame spreads the steps over the
	/// next frames.
	/// </summary>
	void Update()
	{
		if(m_InQuestTransition)
		{
			m_CurrentTraisionCount -= Time.deltaTime;

			// Catches a display value already below 1 when the transition starts.
			if (m_InUITraisionCountDown < 1)
			{
				finishTransitionPage();
			}
			else if (m_InUITraisionCountDown != (Mathf.FloorToInt(m_CurrentTraisionCount)+1))
			{
				m_InUITraisionCountDown--;
				if (m_InUITraisionCountDown <= 0)
				{
					finishTransitionPage();
				}
				else
				{
					uiTransitionCountdown.text = m_InUITraisionCountDown.ToString();
				}
			}
		}
	}

	#endregion

}
