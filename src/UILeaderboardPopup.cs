/*
 * Holds one leaderboard row's data and the list cell that displays it. MemberRankData sets the
 * sort order. UIRankUnit reads a row's rank to choose between a name-only view and a full view
 * with rank, time, points and, for the top three, a cup.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using System;

public class MemberRankData : UIInScrollListUnitDataInterface, IComparable<MemberRankData>
{
    /// <summary>
    /// Ranks given out by UILeaderboardManager start at 1, so 0 marks a user who has no place in
    /// the list.
    /// </summary>
    public static int INVALID_ID = 0;

    public int rank;
    public string friendlyName;
    public int timeUsed;
    public int correctAnsweredCount;
    public int score;

    
    /// <summary>
    /// A negative result means this row ranks higher: higher score comes first, then less time,
    /// then more correct answers, then name order. For example, equal scores with times 120 and 100
    /// give 120 - 100 = 20, so the 100-second row comes first.
    /// </summary>
    public int CompareTo(MemberRankData other)
    {
        // less means higher
        int result = other.score - score;
        if (result != 0)
        {
            return result;
        }
        result = timeUsed - other.timeUsed;
        if (result != 0)
        {
            return result;
        }
        result = other.correctAnsweredCount - correctAnsweredCount;
        if (result != 0)
        {
            return result;
        }
        return friendlyName.CompareTo(other.friendlyName);
    }
}

public class UIRankUnit : UIInScrollListUnit
{
    public MemberRankData m_TargetUnit
    {
        get;
        protected set;
    }

    [Header("Member UI")]
    public Text m_RankText;
    public Text m_RankUnitName;
    public Text m_UsedTime;

    public Text m_CorrectCount;

    public Image m_CupImage;
    public Text m_NotInTeamNotify;

    [Header("Cup Image")]
    public Sprite m_GlodCup;
    public Sprite m_SilverCup;
    public Sprite m_BrozenCup;

    public override void initData(UIInScrollListUnitDataInterface dataInterface, UIAutoLayoutScorllList.OnScrollViewUnitSelected callback)
    {
        base.initData(dataInterface, callback);

        m_TargetUnit = dataInterface as MemberRankData;
        // An INVALID_ID row shows only the name and, when the notice is assigned, the not-in-team
        // notice.
        if (m_TargetUnit.rank == MemberRankData.INVALID_ID)
        {
            m_RankUnitName.text = m_TargetUnit.friendlyName;
            m_RankText.enabled = false;
            m_UsedTime.enabled = false;
            m_CorrectCount.enabled = false;
            m_CupImage.enabled = false;
            if (m_NotInTeamNotify != null)
            {
                m_NotInTeamNotify.enabled = true;
            }
        }
        else
        {
            m_RankText.enabled = true;
            m_UsedTime.enabled = true;
            m_CorrectCount.enabled = true;
            if (m_NotInTeamNotify != null)
            {
                m_NotInTeamNotify.enabled = false;
            }

            if (m_TargetUnit != null)
            {
                m_RankText.text = m_TargetUnit.rank.ToString();
                m_RankUnitName.text = m_TargetUnit.friendlyName;
                m_UsedTime.text = SolvatiaServerTimeUtils.ConvertToDisplayTime(m_TargetUnit.timeUsed);
                // The m_CorrectCount label shows the score, not correctAnsweredCount.
                m_CorrectCount.text = m_TargetUnit.score.ToString();
            }

            // Ranks 1 to 3 get the gold, silver and bronze sprites; any other rank hides the cup.
            m_CupImage.enabled = true;
            // set cup
            if (m_TargetUnit.rank == 1)
            {
                m_CupImage.sprite = m_GlodCup;
            }
            else if (m_TargetUnit.rank == 2)
            {
                m_CupImage.sprite = m_SilverCup;
            }
            else if (m_TargetUnit.rank == 3)
            {
                m_CupImage.sprite = m_BrozenCup;
            }
            else
            {
                m_CupImage.enabled = false;
            }
        }
    }

}
