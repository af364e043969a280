/*
 * Holds the fixed result of one finished question set, built by QAGame.processAnswer and passed to
 * setAnswerProcessed; the values are set only through the constructor.
 */
using UnityEngine;

public class QAGameResult
{
    public QAGameResult(int cmIndex, int quesIndex, int score, bool noRectract)
    {
        this.campaignIndex = cmIndex;
        this.questionIndex = quesIndex;
        this.score = score;
        this.no_retract = noRectract;
    }

    public int campaignIndex { get; private set; }
    public int questionIndex { get; private set; }

    public int score { get; private set; }

    public bool no_retract { get; private set; }
}
