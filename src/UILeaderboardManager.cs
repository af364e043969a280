using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Shows a campaign leaderboard in a scrolling list. showRankList stores the campaign and starts a
/// two-step refresh: it first updates the participant IDs and then their marks. When the marks
/// arrive, every participant becomes a MemberRankData, the list is sorted and numbered from 1, and
/// the logged-in user's entry is also shown on its own in m_SelfData. exitRankList clears the
/// campaign, so a refresh still pending at that point ends without filling the list.
/// </summary>
public class UILeaderboardManager : UIAutoLayoutScorllList
{
    public UIRankUnit m_SelfData;

    private StickmenCampaign m_TargetCampaign;

    private bool m_IsFetchingData;

    public void showRankList(StickmenCampaign targetCpn)
    {
        if (targetCpn == null)
        {
            return;
        }
        m_TargetCampaign = targetCpn;

        requestRefreshPaticipantsList();
    }

    public void requestRefreshPaticipantsList()
    {
        // Ignores a refresh while the ID update is pending. The flag is cleared when that first
        // step answers, before the marks are updated.
        if (m_IsFetchingData)
        {
            return;
        }
        m_IsFetchingData = true;

        StickmenNetwork.Instance.UpdateCampaignPaticipantsID(m_TargetCampaign, onFetchingDataFinished);
    }

    private void onFetchingDataFinished(StickmenNetwork.RequestResult result)
    {
        // A board exited while the request was pending has no campaign, and is not filled.
        if (result == StickmenNetwork.RequestResult.Succeed)
        {
            if (m_TargetCampaign != null)
            {
                m_TargetCampaign.updatePaticipantsMarks(onCampaignDataPrepared);
            }
        }
        else
        {
            DoozyUI.UIManager.SendGameEvent("NetworkGetDataError");
        }
        m_IsFetchingData = false;
    }

    private void onCampaignDataPrepared(StickmenNetwork.RequestResult result)
    {
        if (result != StickmenNetwork.RequestResult.Succeed)
        {
            // A failed mark update also drops the stored campaign until showRankList sets one
            // again.
            m_TargetCampaign = null;
            DoozyUI.UIManager.SendGameEvent("NetworkGetDataError");
            return;
        }
        if (m_TargetCampaign == null)
        {
            return;
        }
        gameObject.SetActive(true);

        // init data
        List<MemberRankData> sortedList = new List<MemberRankData>();
        int loginedUID = StickmenNetwork.Instance.userDataManager.loginedUser.uid;
        MemberRankData selfData = null;
        foreach (var memberMarkUnit in m_TargetCampaign.paticipantsList)
        {
            MemberRankData pData = new MemberRankData() { rank = -1, friendlyName = memberMarkUnit.friendlyName, timeUsed = memberMarkUnit.timeCount, correctAnsweredCount = memberMarkUnit.correctAnswerCount, score = memberMarkUnit.score};
            // find if is self
            bool isSelf = false;
            // A team counts as the user's own entry when any of its members has the logged-in UID;
            // a single participant counts when its main member id matches.
            CampaignTeam memberAsTeam = memberMarkUnit as CampaignTeam;
            if (memberAsTeam != null)
            {
                foreach (UserDataInfo member in memberAsTeam.memberList)
                {
                    if (member.uid == loginedUID)
                    {
                        isSelf = true;
                        break;
                    }
                }
            }
            else
            {
                isSelf = (memberMarkUnit.main_member_id == loginedUID);
            }
            if (isSelf)
            {
                // selfData is the same object that goes into the list, so it receives its rank in
                // the numbering loop below.
                selfData = pData;
            }

            sortedList.Add(pData);
        }
        // The order comes from MemberRankData.CompareTo, so rank 1 is the highest score.
        sortedList.Sort();

        List<UIInScrollListUnitDataInterface> itemList = new List<UIInScrollListUnitDataInterface>();
        int rank = 1;
        foreach (MemberRankData iter in sortedList)
        {
            iter.rank = rank++;
            itemList.Add(iter);
        }
        
        setContentList(itemList);

        // set Self Data
        if (selfData == null)
        {
            // A user not found among the participants gets rank INVALID_ID, which UIRankUnit shows
            // as a name-only row.
            selfData = new MemberRankData() { rank = MemberRankData.INVALID_ID, friendlyName = StickmenNetwork.Instance.userDataManager.loginedUser.friendlyName, timeUsed = 0, correctAnsweredCount = 0 };
        }
        // The self row gets no selection callback.
        m_SelfData.initData(selfData, null);
    }

    public void exitRankList()
    {
        ClearAll();
        m_TargetCampaign = null;
        gameObject.SetActive(false);
    }

    public void shareLeaderBoard()
    {
        
    }
}
