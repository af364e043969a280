/*
 * Builds the multiple-choice area for one question. setGameQuestionOnUI replaces the question text
 * and answer rows, recalcQuestionArea stacks the rows under the text and sizes their container,
 * and each row's toggle updates the set of selected indexes that QAGame reads on submit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestionAreaAutoSize : MonoBehaviour
{
    [Header("Full Scroll View")]
    public SolvatiaScrollRect m_SolvatiaScroll;

    [Header("Question Area")]
    public RectTransform textTransform;
    public Text questionText;
    public int marginToQuestionArea = 30;    

    [Space(5)]
    [Header("Answer Area")]
    public GameObject answerUnitPrefab;    
    public RectTransform textAnchor;    
    public Button uiBtnSubmitAnswer;
    public int marginToAnswerArea = 20;

    public int fullOffsetToTop { get; private set; }

    protected List<QASelectUnit> units = new List<QASelectUnit>();
    /// <summary>
    /// Holds the selected option indexes; cleared on each relayout, so a new question starts with
    /// nothing selected.
    /// </summary>
    protected HashSet<int> userAnswer = new HashSet<int>();

    public void setGameQuestionOnUI(GameQuestion ques)
    {
        // Listeners are removed before the old rows are destroyed, so the scroll view's click no
        // longer reaches their toggles.
        m_SolvatiaScroll.proximateClick.RemoveAllListeners();
        questionText.text = ques.question;
        foreach(QASelectUnit u in units)
        {
            Destroy(u.gameObject);
        }
        units.Clear();
        List<string> answers = ques.getAnswerList();
        int idx = 0;
        foreach(string ans in answers)
        {
            GameObject newObj = Instantiate(answerUnitPrefab, textAnchor);
            QASelectUnit anFlipBtn = newObj.GetComponent<QASelectUnit>();
            // Indexes run 0, 1, 2 in the order of getAnswerList, and those indexes are what the
            // answer check later receives.
            anFlipBtn.setUnitProperty(idx++, ans, onUnitToggled);
            units.Add(anFlipBtn);

            m_SolvatiaScroll.proximateClick.AddListener(
                anFlipBtn.toggle.OnOuterScrollApproximateEndDrag);
        }

        recalcQuestionArea();

        // update question status
        this.uiBtnSubmitAnswer.interactable = true;
    }

    /// <summary>
    /// Offsets are negative, measured down from the top. Example: text height 80, margin 30, rows
    /// of 76 and 50, and a row margin of 20 place the rows at -110 and -206 and make the container
    /// 276 tall.
    /// </summary>
    private void recalcQuestionArea()
    {        
        //auto-size answer text area
        this.fullOffsetToTop = 0;
        Vector2 sizeDelta = textTransform.sizeDelta;
        int questionTextHeight = (int)questionText.preferredHeight;
        sizeDelta.y = questionTextHeight;
        textTransform.sizeDelta = sizeDelta;
        this.fullOffsetToTop -= questionTextHeight;

        this.fullOffsetToTop -= marginToQuestionArea;
        foreach (QASelectUnit u in units)
        {
            Vector2 anchoredPos = u.rectTrans.anchoredPosition;
            anchoredPos.y = this.fullOffsetToTop;
            u.rectTrans.anchoredPosition = anchoredPos;

            this.fullOffsetToTop -= u.textHeight;
            this.fullOffsetToTop -= this.marginToAnswerArea;
        }

        sizeDelta = this.textAnchor.sizeDelta;
        sizeDelta.y = Mathf.Abs(this.fullOffsetToTop);
        this.textAnchor.sizeDelta = sizeDelta;
        userAnswer.Clear();
    }

    /// <summary>
    /// Keeps userAnswer in step with the toggles; the Contains checks make repeated on or off
    /// reports harmless.
    /// </summary>
    private void onUnitToggled(int index, bool state)
    {        
        if(state)
        {
            if(!userAnswer.Contains(index))
            {
                userAnswer.Add(index);
            }
        }
        else
        {
            if (userAnswer.Contains(index))
            {
                userAnswer.Remove(index);
            }
        }
    }

    public HashSet<int> getUserAnswers()
    {
        // Returns the field itself, so later toggles change the set the caller holds.
        return userAnswer;
    }


    
}
