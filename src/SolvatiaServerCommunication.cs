/*
 * Keeps one school's campaign data on the client: the cached campaign list, the question sets of
 * the selected campaign, and the participants of each campaign, either single users or teams.
 * Server JSON is merged into the in-memory lists by the onCampaignDataUpdated and
 * onQuestionDataUpdated handlers, then sorted and written back with BinaryFormatter to cache files
 * in the school's campaign folder. loadCampaignCache and the activeCampaignTarget setter read
 * those files back, and selecting a campaign swaps its question file in and out. After each
 * campaign load or merge, missing user records are fetched so participants can resolve names. The
 * active campaign's resources are downloaded one after another with progress reporting, and
 * CampaignTeam builds and parses the JSON for join, create, quit and kick requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LitJson;
using UnityEngine;

public class CampaignDataSet
{
    /// <summary>
    /// Questions of the active campaign as the target...
    /// </summary>
    private StickmenCampaign _activeCampaign = null;
    /// <summary>
    /// Completion callback stored by downloadResourceInNeed and invoked by downloadNextRes once the
    /// queue is empty; every new download request overwrites it.
    /// </summary>
    private StickmenNetwork.ResourceDownloadCallback resDownloadCB;
    /// <summary>
    /// Queue of resource paths still to fetch; the getDownloadList calls fill it and it is consumed
    /// from the front, one path per finished download.
    /// </summary>
    private List<string> allResInDownloadNeed = new List<string>();

    public CampaignDataSet(int school)
    {
        // Cache files are read from this school's folder, and loaded entries whose schoolID
        // differs from this value are dropped.
        this.schoolID = school;
    }

    /// <summary>
    /// True while constructTransientData waits for user records; a second call in that window is
    /// refused with a warning, and onConstructTransientDataFinished clears the flag.
    /// </summary>
    public bool isCheckingTransientData { get; private set; }

    public int schoolID { get; protected set; }

    #region Campaign List...
    /// <summary>
    /// The campaign list cache lives in the school's campaign data folder, while question sets go
    /// to separate cpn_&lt;campaignUID&gt;.quest files in the same folder.
    /// </summary>
    static readonly string CampaignCacheFileName = "cpn.data";

    /// <summary>
    /// Null until loadCampaignCache runs; the merge, sort and lookup methods below assume it
    /// exists.
    /// </summary>
    public List<StickmenCampaign> campaignsList { get; protected set; }

    #endregion

    #region Active target...
    /// <summary>
    /// For campaigns update cache...
    /// </summary>
    public StickmenCampaign activeCampaignTarget
    {
        get 
        {
            return this._activeCampaign; 
        }
        protected set
        {
            // Assigning the current campaign again does nothing, so its questions are neither
            // saved nor reloaded.
            if (value != this._activeCampaign)
            {
                //Backup progress first...
                if (this._activeCampaign != null)
                {
                    // Must run before _activeCampaign changes, because saveQuestionData builds the
                    // file name from the current target; this way the outgoing campaign's
                    // questions land in its own file.
                    this.saveQuestionData();
                }

                this._activeCampaign = value;

                if (this._activeCampaign != null)
                {
                    // Replaces questionList with the new campaign's cached questions and clears
                    // activeQuestionSet; assigning null leaves questionList as it was.
                    this.loadQuestionData();
                }
            }
        }
    }

    /// <summary>
    /// Cleared when a campaign's questions are loaded, then moved by selectNextAvailableQuestionSet
    /// and setQuestionSetByID.
    /// </summary>
    public GameQuestionSet activeQuestionSet { get; protected set; }
    #endregion

    /// <summary>
    /// Created by loadQuestionData when a campaign is first selected; it belongs to the current
    /// campaign and is swapped on every campaign change.
    /// </summary>
    public List<GameQuestionSet> questionList { get; protected set; }

    /// <summary>
    /// Walks questionList in its sorted order and takes the first set that is neither the current
    /// one nor answered by joinedUnit. Returns null when nothing new was chosen, and the current
    /// set stays active in that case. For example, with sets 1, 2 and 3, current set 1 and answers
    /// for 2 and 3, the loop finds nothing, activeQuestionSet stays 1 and null is returned.
    /// </summary>
    public GameQuestionSet selectNextAvailableQuestionSet(CampaignPaticipantUnit joinedUnit)
    {
        GameQuestionSet lastChoice = this.activeQuestionSet;
        foreach (var q in this.questionList)
        {
            if (q != this.activeQuestionSet && !joinedUnit.hasAnswered(q.questionUID))
            {
                this.activeQuestionSet = q;
                break;
            }
        }

        // Comparing with the set held before the loop is how the method detects that no candidate
        // was found.
        if (lastChoice == this.activeQuestionSet)
        {
            return null;
        }

        return this.activeQuestionSet;
    }

    /// <summary>
    /// Unlike selectNextAvailableQuestionSet, this clears the current set first, so an unknown ID
    /// or an already answered one leaves activeQuestionSet null and returns null.
    /// </summary>
    public GameQuestionSet setQuestionSetByID(int id, CampaignPaticipantUnit joinedUnit)
    {
        this.activeQuestionSet = null;

        foreach (var q in this.questionList)
        {
            if (id == q.questionUID && !joinedUnit.hasAnswered(q.questionUID))
            {
                this.activeQuestionSet = q;
                break;
            }
        }

        return this.activeQuestionSet;
    }

    /// <summary>
    /// Use campagin list as owners, get the latest updated time of the campaigns...
    /// </summary>
    public DateTime getLatestUpdateTime()
    {
        // Starts from DateTime.MinValue, which is also the result for an empty campaign list.
        DateTime latest = DateTime.MinValue;
        foreach (var c in this.campaignsList)
        {
            if (c.lastUpdateTime > latest)
            {
                latest = c.lastUpdateTime;
            }
        }

        return latest;
    }
    #region Selection...
    /// <summary>
    /// Returns the campaign with this UID and makes it the active target, which saves the previous
    /// campaign's questions and loads this one's. Reselecting the active campaign returns early
    /// without reloading its questions. An unknown UID sets the target to null, saving the old
    /// questions, and returns null.
    /// </summary>
    public StickmenCampaign selectCampaignTarget(int campaignUID)
    {
        if(this.activeCampaignTarget != null && this.activeCampaignTarget.campaignUID == campaignUID)
        {
            return this.activeCampaignTarget;
        }

        bool found = false;
        foreach (var c in this.campaignsList)
        {
            if (campaignUID == c.campaignUID)
            {
                found = true;
                this.activeCampaignTarget = c;
                break;
            }
        }

        if (!found)
        {
            //Invalid target...
            this.activeCampaignTarget = null;
        }

        return this.activeCampaignTarget;
    }
    #endregion

    #region Question Handling...
    /// <summary>
    /// Rebuilds questionList from a server JSON array. Entries that fail parseFromData are skipped,
    /// and a later entry with the same questionUID replaces the earlier one in place. A payload
    /// that is not an array leaves the list untouched, but the list is still sorted, renumbered and
    /// saved. The file name comes from activeCampaignTarget, not from cpnID.
    /// </summary>
    public void onQuestionDataUpdated(int cpnID, string quesitonString)
    {
        var jsQuizData = JsonMapper.ToObject(quesitonString);
        if (null != jsQuizData && jsQuizData.IsArray)
        {
            // Requires questionList to exist, which holds once a campaign has been selected
            // through activeCampaignTarget.
            this.questionList.Clear();
            IList<JsonData> jsQuizList = jsQuizData.ValueAsArray();
            int len = jsQuizList.Count;
            for (int i = 0; i < len; i++)
            {
                GameQuestionSet quizInfo = new GameQuestionSet(this.schoolID);
                if (quizInfo.parseFromData(cpnID, jsQuizList[i]))
                {
                    //Campaign mode has different setting with train mode
                    //1. Only these in campaign are vaild...
                    //2. We need the order in campaign...

                    bool added = true;
                    for (int j = 0; j < this.questionList.Count; j++)
                    {
                        if (quizInfo.questionUID == this.questionList[j].questionUID)
                        {
                            this.questionList[j] = quizInfo;
                            added = false;
                            break;
                        }
                    }

                    if (added)
                    {
                        this.questionList.Add(quizInfo);
                    }
                }
            }
        }

        //Sort the question set...
        this.questionList.Sort();
        // Local orders start at 1 and follow the sorted list, so three sets after sorting get
        // orders 1, 2 and 3.
        int order = 1;
        foreach (var q in this.questionList)
        {
            q.SetToLocalOrder(order++);
        }

        //Save the questions...
        saveQuestionData();
    }

    /// <summary>
    /// Writes the whole questionList to the active campaign's .quest file and writes nothing when
    /// no campaign is active. Failures are logged, not thrown, so callers such as the
    /// activeCampaignTarget setter carry on with the switch.
    /// </summary>
    protected void saveQuestionData()
    {
        if (this.activeCampaignTarget != null)
        {
            string filePath = GlobalSettings.GetSchoolCampaignDataFolder(this.schoolID) + "cpn_" + this.activeCampaignTarget.campaignUID + ".quest";
            try
            {
                BinaryFormatter bf = new BinaryFormatter();

                // Overwrite the old file.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                using (FileStream stream = File.Create(filePath))
                {
                    bf.Serialize(stream, this.questionList);
                }

                return;
            }
            catch(Exception e)
            {
                Debug.LogWarning("Save Question file failed:" + filePath + ". Exception:" + e.Message);
            }
        }
    }

    /// <summary>
    /// Removes the cached question file of any campaign by ID, active or not; a missing file is
    /// ignored.
    /// </summary>
    protected void deleteQuestionData(int cpnID)
    {
        string filePath = GlobalSettings.GetSchoolCampaignDataFolder(this.schoolID) + "cpn_" + cpnID + ".quest";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    /// <summary>
    /// Resets the active question set and empties questionList before reading. A missing file, or a
    /// read error (which is only logged), therefore leaves the new campaign with an empty list.
    /// </summary>
    protected void loadQuestionData()
    {
        if (this.activeCampaignTarget != null)
        {
            this.activeQuestionSet = null;
            if (this.questionList == null)
            {
                this.questionList = new List<GameQuestionSet>();
            }
            else
            {
                this.questionList.Clear();
            }

            string filePath = GlobalSettings.GetSchoolCampaignDataFolder(this.schoolID) + "cpn_" + this.activeCampaignTarget.campaignUID + ".quest";
            if (File.Exists(filePath))
            {
                FileStream file = File.Open(filePath, FileMode.Open);
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    this.questionList = (List<GameQuestionSet>)bf.Deserialize(file);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Read Error:" + e.Message + " From file:" + filePath);
                }
                finally
                {
                    file.Close();
                }
            }

            // Drops entries cached for another school; after a removal the index is not advanced,
            // so the element that moved into that slot is still checked.
            int index = 0;
            while (index < this.questionList.Count)
            {
                if (this.questionList[index].schoolID != this.schoolID)
                {
                    this.questionList.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }
    }

    #endregion

    #region Campaign Handling....
    /// <summary>
    /// Replaces campaignsList with the cached file's content, refreshes each campaign's state,
    /// drops other schools' entries, then requests missing user records and sorts. It is where
    /// campaignsList is first created, so onCampaignDataUpdated and the other list methods depend
    /// on it having run.
    /// </summary>
    public void loadCampaignCache()
    {
        if (this.campaignsList == null)
        {
            this.campaignsList = new List<StickmenCampaign>();
        }
        else
        {
            this.campaignsList.Clear();
        }

        string filePath = GlobalSettings.GetSchoolCampaignDataFolder(this.schoolID) + CampaignDataSet.CampaignCacheFileName;
        if (File.Exists(filePath))
        {
            FileStream file = File.Open(filePath, FileMode.Open);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                this.campaignsList = (List<StickmenCampaign>)bf.Deserialize(file);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Read Error:" + e.Message + " From file:" + filePath);
            }
            finally
            {
                file.Close();
            }
        }

        int index = 0;
        // Same in-place removal loop as in loadQuestionData; updateState runs on every entry,
        // including those removed afterwards.
        while (index < this.campaignsList.Count)
        {
            //Update display state first...
            this.campaignsList[index].updateState();

            if (this.campaignsList[index].schoolID != this.schoolID)
            {
                this.campaignsList.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }

        //Construct transient data for display requirement...
        constructTransientData(StickmenNetwork.Instance.userDataManager);
        //Sort all...
        this.sortCampaigns();
    }

    /// <summary>
    /// Overwrites the previous cache file with the current campaignsList; exceptions are logged and
    /// swallowed.
    /// </summary>
    public void saveCampaignData()
    {
        string filePath = GlobalSettings.GetSchoolCampaignDataFolder(this.schoolID) + CampaignDataSet.CampaignCacheFileName;
        try
        {
            BinaryFormatter bf = new BinaryFormatter();

            // Overwrite the old file.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (FileStream stream = File.Create(filePath))
            {
                bf.Serialize(stream, this.campaignsList);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Save Campaign file failed:" + filePath + ". Exception:" + e.Message);
        }
    }

    /// <summary>
    /// Merges a server JSON array into campaignsList by campaignUID. Invalid entries are skipped
    /// and new IDs are appended. An existing campaign is replaced only when the incoming
    /// lastUpdateTime is strictly later: a cached copy updated at 10:00 is kept when the server
    /// sends 10:00 or 09:00 and replaced by 10:05. Afterwards user records are requested, the list
    /// is sorted and the cache file is rewritten.
    /// </summary>
    public void onCampaignDataUpdated(string content)
    {
        var jsCampaignData = JsonMapper.ToObject(content);
        if (null != jsCampaignData && jsCampaignData.IsArray)
        {
            IList<JsonData> jsCampaignsList = jsCampaignData.ValueAsArray();
            int len = jsCampaignsList.Count;
            for (int i = 0; i < len; i++)
            {
                // Read for each entry from the login result, so a login must have completed before
                // campaign data is handled.
                int userID = StickmenNetwork.Instance.loginResult.userId;
                var c = StickmenCampaign.ParseFromData(this.schoolID, userID, jsCampaignsList[i]);
                if (c.isValid)
                {
                    bool added = true;
                    for (int j = 0; j < this.campaignsList.Count; j++)
                    {
                        //Update if already exist...
                        if (c.campaignUID == this.campaignsList[j].campaignUID)
                        {
                            //Check valid....
                            if (this.campaignsList[j].lastUpdateTime < c.lastUpdateTime)
                            {
                                this.campaignsList[j] = c;
                            }

                            added = false;
                            break;
                        }
                    }

                    //Add if not exist...
                    if (added)
                    {
                        this.campaignsList.Add(c);
                    }
                }
            }
        }

        //根據用戶自身的配置處理相關的暫態數據，如：teamsList
        constructTransientData(StickmenNetwork.Instance.userDataManager);
        //Sort all...
        this.sortCampaigns();

        //Save local cache...
        this.saveCampaignData();
    }

    /// <summary>
    /// Uses the element type's own comparison; onCampaignDataUpdated saves the list in this order.
    /// </summary>
    private void sortCampaigns()
    {
        this.campaignsList.Sort();
    }

    /// <summary>
    /// Collects the user IDs the manager lacks. With none missing it finishes synchronously;
    /// otherwise it asks the server and finishes in the callback. The isCheckingTransientData flag
    /// makes overlapping calls return at once, so a merge arriving during a pending request does
    /// not start a second query.
    /// </summary>
    private void constructTransientData(UsersDataManager userDataMgr)
    {
        if(this.isCheckingTransientData)
        {
            Debug.LogWarning("In CheckingTransientData Already...");
            return;
        }
        this.isCheckingTransientData = true;
        List<int> inServerQueryList = getUsersDataInDemand(userDataMgr);
        if (inServerQueryList.Count == 0)
        {
            this.onConstructTransientDataFinished(StickmenNetwork.RequestResult.Succeed);
        }
        else
        {
            string userIDList = ConstructUserListForGetServerInfo(inServerQueryList);
            //Download and use...
            StickmenNetwork.Instance.OnGetUsersInfo(userIDList, this.onConstructTransientDataFinished, null);
        }
    }

    /// <summary>
    /// Builds the list of user IDs not yet in userDataMgr.UserDataCollection: the main member for
    /// campaigns without teams, every team member otherwise. IDs are not deduplicated, so a user
    /// missing from two campaigns appears twice.
    /// </summary>
    public List<int> getUsersDataInDemand(UsersDataManager userDataMgr)
    {
        List<int> inServerQueryList = new List<int>();
        foreach (var c in this.campaignsList)
        {
            bool individualMode = c.teamType == StickmenCampaign.CampaignTeamType.None;
            //Each of the teams as well as end...
            foreach (CampaignPaticipantUnit p in c.paticipantsList)
            {
                if (individualMode)
                {
                    if (!userDataMgr.UserDataCollection.ContainsKey(p.main_member_id))
                    {
                        inServerQueryList.Add(p.main_member_id);
                    }
                }
                else
                {
                    // In team mode only CampaignTeam participants contribute; other unit types are
                    // passed over.
                    CampaignTeam team = p as CampaignTeam;
                    if (team != null)
                    {
                        foreach (var memberID in team.memberIDCollection)
                        {
                            if (!userDataMgr.UserDataCollection.ContainsKey(memberID.Key))
                            {
                                inServerQueryList.Add(memberID.Key);
                            }
                        }
                    }
                }
            }
        }

        return inServerQueryList;
    }

    /// <summary>
    /// Only a successful result lets each campaign rebuild its transient data; on failure the
    /// campaigns stay as they were. The flag is cleared in both cases so the next
    /// constructTransientData can run.
    /// </summary>
    public void onConstructTransientDataFinished(StickmenNetwork.RequestResult resultCode)
    {
        if (resultCode == StickmenNetwork.RequestResult.Succeed)
        {
            foreach (var c in this.campaignsList)
            {
                c.constructTransientData(StickmenNetwork.Instance.userDataManager);
            }
        }

        this.isCheckingTransientData = false;
    }

    /// <summary>
    /// 生成查詢數據，从給定的列表生成一個需要查詢的userListJsonArray
    /// </summary>
    /// <param name="inServerQueryList"></param>
    /// <returns></returns>
    public static string ConstructUserListForGetServerInfo(List<int> inServerQueryList)
    {
        //要求其他人的数据
        JsonData jsGetUserQuery = new JsonData();

        // A null or empty list returns the literal "{}" without building any JSON.
        if (inServerQueryList != null && inServerQueryList.Count > 0)
        {
            JsonData jsQueryIDArray = new JsonData();
            jsQueryIDArray.SetJsonType(JsonType.Array);
            foreach (var id in inServerQueryList)
            {
                jsQueryIDArray.Add(id);
            }

            jsGetUserQuery["ids"] = jsQueryIDArray;
            // The update time is fixed at DateTime.MinValue rather than taken from any cached
            // data.
            jsGetUserQuery["update_time"] = SolvatiaServerTimeUtils.ToSolvatiaServerTimeString(DateTime.MinValue);
        }
        else
        {
            return "{}";
        }

        return JsonMapper.ToJson(jsGetUserQuery);
    }
    #endregion

    #region For Game Play Related...
    /// <summary>
    /// Serializes the active campaign for native interaction. It adds a question array, except for
    /// DM_Capture campaigns, and the answered count of the logged-in user's participant. Returns
    /// "{}" when no campaign is active.
    /// </summary>
    public string ToNativeInteractiveJsonString()
    {
        if (this.activeCampaignTarget != null)
        {
            JsonData jsCampaignData = this.activeCampaignTarget.ToNativeInteractiveJson();

            CampaignPaticipantUnit joinedUnit = this.activeCampaignTarget.getParticipantsByMemberId(StickmenNetwork.Instance.loginResult.userId);

            //Fill in the question set...
            if (this.activeCampaignTarget.questNodeType != StickmenCampaign.QuestNodeType.DM_Capture)
            {
                jsCampaignData[SolvatiaLocalJsonKey.Question.QUEST] = new JsonData();
                jsCampaignData[SolvatiaLocalJsonKey.Question.QUEST].SetJsonType(JsonType.Array);
                for (int i = 0; i < this.questionList.Count; i++)
                {
                    // A user who has not joined the campaign gets every question marked unanswered
                    // and an answered count of 0.
                    bool hasAnswered = joinedUnit != null ? joinedUnit.hasAnswered(this.questionList[i].questionUID) : false;
                    jsCampaignData[SolvatiaLocalJsonKey.Question.QUEST].Add(this.questionList[i].ToNativeInteractiveJson(hasAnswered));
                }
            }

            //Fill in the campaign info...
            jsCampaignData[SolvatiaLocalJsonKey.Campaign.ANSWERED_COUNT] = joinedUnit != null ? joinedUnit.answeredCount : 0;

            return JsonMapper.ToJson(jsCampaignData);
        }

        return "{}";
    }
    #endregion

    #region Resources management...
    /// <summary>
    /// Queues the resource paths reported by the campaign and by each question set, then starts the
    /// sequential download and returns at once. The return value is the AND of all getDownloadList
    /// results. Returns false without starting anything or calling cb when no campaign is active.
    /// </summary>
    public bool downloadResourceInNeed(StickmenNetwork.LoadingProgressCallback progressCB, Vector2 progressRange, StickmenNetwork.ResourceDownloadCallback cb)
    {
        if (this.activeCampaignTarget == null)
        {
            return false;
        }

        this.allResInDownloadNeed.Clear();
        this.resDownloadCB = cb;

        bool needCampaignRes = this.activeCampaignTarget.getDownloadList(ref this.allResInDownloadNeed);
        // Starts true, so a campaign without question sets counts as true and &= turns false as
        // soon as any set reports false.
        bool needQuestionRes = true;
        foreach (var q in this.questionList)
        {
            needQuestionRes &= q.getDownloadList(ref this.allResInDownloadNeed);
        }

        this.downloadNextRes(progressCB, progressRange);
        return needCampaignRes && needQuestionRes;
    }

    /// <summary>
    /// Downloads the front path and advances progress by an equal share of the remaining range. It
    /// then recurses from the completion callback until the queue is empty, when resDownloadCB
    /// fires with Succeed. Failed downloads are only logged, so the final result is Succeed
    /// regardless.
    /// </summary>
    private void downloadNextRes(StickmenNetwork.LoadingProgressCallback progressCB , Vector2 progressRange)
    {
        if (this.allResInDownloadNeed.Count > 0)
        {
            // The share is recomputed each step over what remains. For range 0 to 1 with 4 paths
            // it is 0.25; the next step sees range 0.25 to 1 with 3 paths and again gets 0.25, so
            // progress reaches 1 after the last path.
            float partRange = (progressRange.y - progressRange.x)/this.allResInDownloadNeed.Count;
            string path = this.allResInDownloadNeed[0];
            this.allResInDownloadNeed.RemoveAt(0);
            StickmenNetwork.Instance.DownloadResource(path, (bool bSuccess, string path_, WWW www) =>
                {
                    if(!bSuccess)
                    {
                        Debug.LogWarning("Download failed:" + path_);
                    }
                    // progressRange is a Vector2 value captured by the lambda, so moving x here
                    // only shapes the range handed to the next step.
                    progressRange.x += partRange;
                    progressCB(progressRange.x);
                    this.downloadNextRes(progressCB, progressRange);
                }, this.activeCampaignTarget);
        }
        else
        {
            this.resDownloadCB(StickmenNetwork.RequestResult.Succeed);
        }
    }

    /// <summary>
    /// Treats the server's array of campaign objects as the full set of valid IDs and removes local
    /// campaigns whose UID is absent. Content that is not an array yields an empty set and so
    /// removes every local campaign. The cache file is not rewritten here; saveCampaignData does
    /// that.
    /// </summary>
    public void parseAllServerCampaignList(string contentString)
    {
        HashSet<int> uidSet = new HashSet<int>();
        var jsCampaignData = JsonMapper.ToObject(contentString);
        if (null != jsCampaignData && jsCampaignData.IsArray)
        {
            IList<JsonData> jsCampaignIDList = jsCampaignData.ValueAsArray();
            foreach (var cpn in jsCampaignIDList)
            {
                // Each entry must carry an "id" field holding the campaign UID.
                uidSet.Add(cpn["id"].ValueAsInt());
            }
        }

        //Remove those no longer on the server...
        int index = 0;
        while (index < this.campaignsList.Count)
        {
            if (uidSet.Contains(this.campaignsList[index].campaignUID))
            {
                index++;
            }
            else
            {
                Debug.Log("Remove Local Campaign Cache:" + this.campaignsList[index].campaignName);
                this.campaignsList.RemoveAt(index);
            }
        }
    }
    #endregion
}

/// <summary>
/// A participant that is a single user, whose participant UID is the user ID and whose only member
/// is the main member.
/// </summary>
[Serializable]
public class CampaignMemberPerson : CampaignPaticipantUnit
{
    public CampaignMemberPerson(int cpnID, UserDataInfo info) : base(cpnID, info)
    {
        this.participantUID = info.uid;
    }

    public CampaignMemberPerson(int cpnID, int userID) : base(cpnID, userID)
    {
        this.participantUID = userID;
    }

    /// <summary>
    /// Only the main member counts, so for a person membership is a plain ID comparison.
    /// </summary>
    public override bool hasMember(int member_uid)
    {
        return member_uid == this.main_member_id;
    }

    /// <summary>
    /// True once the user's record is attached, either at construction from the cache or later by
    /// initalizeTransientData.
    /// </summary>
    public override bool checkDataPrepared()
    {
        return (this._mainUserInfo != null);
    }

    public override bool initalizeTransientData(UsersDataManager userDataMgr)
    {
        this._mainUserInfo = userDataMgr.UserDataCollection[main_member_id];
        return (this._mainUserInfo != null);
    }

    /// <summary>
    /// Uses the cached user record when one exists, so the person can be displayed immediately.
    /// Otherwise only the ID is stored and initalizeTransientData attaches the record later. Score,
    /// time and answer lists then come from jsData.
    /// </summary>
    public static CampaignMemberPerson CreateFromJson(int cpnID, int userID, JsonData jsData, Dictionary<int, UserDataInfo> cachedUserDataInfo)
    {
        CampaignMemberPerson person = null;
        if (cachedUserDataInfo.ContainsKey(userID))
        {
            UserDataInfo userInfo = cachedUserDataInfo[userID];
            person = new CampaignMemberPerson(cpnID, userInfo);
        }
        else
        {
            person = new CampaignMemberPerson(cpnID, userID);
        }

        //Create team failed or other case of error...
        if (person == null)
        {
            return null;
        }

        person.parseBasicInfoFromJson(jsData);
        return person;
    }
}

/// <summary>
/// Base of all campaign participants: holds the shared progress data (score, time, answered and
/// correct question IDs) and the main member ID, while subclasses decide membership and how user
/// records are resolved. _mainUserInfo is NonSerialized, so after a cache load it is null and
/// friendlyName reports INVALID_TEAM_NAME until transient data is rebuilt.
/// </summary>
[Serializable]
public class CampaignPaticipantUnit : UIInScrollListUnitDataInterface
{
    /// <summary>
    /// Captain ID used by CampaignTeam.CreateFromJson when the JSON has no integer captain field.
    /// </summary>
    protected static readonly int INVALID_ID = -1;
    protected static readonly string INVALID_TEAM_NAME = "Unknown";

    [NonSerialized]
    protected UserDataInfo _mainUserInfo;

    /// <summary>
    /// Protected, so only subclasses create participants; the base answers of no members and data
    /// never prepared are meant to be overridden.
    /// </summary>
    protected CampaignPaticipantUnit(int cpnId, int mainID)
    {
        this.campaignUID = cpnId;
        this.main_member_id = mainID;
    }

    protected CampaignPaticipantUnit(int cpnId, UserDataInfo info)
    {
        this.campaignUID = cpnId;
        this._mainUserInfo = info;
        this.main_member_id = info.uid;
    }

    public DateTime lastUpdateTime;

    /// <summary>
    /// Server-side ID of the unit: the user ID for a person, the team ID for a team.
    /// </summary>
    public int participantUID { get; protected set; }
    /// <summary>
    /// The single user of a person, or the captain of a team.
    /// </summary>
    public int main_member_id { get; protected set; }
    public UserDataInfo userInfo
    {
        get
        {
            return this._mainUserInfo;
        }
    }


    public int campaignUID { get; private set; }

    /// <summary>
    /// 暴力計數
    /// </summary>
    public int score { get; protected set; }

    /// <summary>
    /// 做題計數
    /// </summary>
    private List<int> answeredQuestionList = new List<int>();
    /// <summary>
    /// Replaced on every parseBasicInfoFromJson, even when the JSON has no "right" array, so a
    /// missing field clears the previous correct answers.
    /// </summary>
    private List<int> correctAnsweredList = new List<int>();
    /// <summary>
    /// Reports 0 for a null list instead of throwing.
    /// </summary>
    public int answeredCount
    {
        get
        {
            return (this.answeredQuestionList != null) ? this.answeredQuestionList.Count : 0;
        }
    }

    public int correctAnswerCount
    {
        get
        {
            return (this.correctAnsweredList != null) ? this.correctAnsweredList.Count : 0;
        }
    }

    /// <summary>
    /// 做題時間
    /// </summary>
    public int timeCount { get; protected set; }

    public virtual string friendlyName
    {
        get
        {
            if(this._mainUserInfo == null)
            {
                return INVALID_TEAM_NAME;
            }
            return this._mainUserInfo.friendlyName;
        }
    }

    public virtual bool hasMember(int member_uid)
    {
        return false;
    }

    /// <summary>
    /// Linear scan of the answered IDs; a null list counts as nothing answered.
    /// </summary>
    public bool hasAnswered(int questID)
    {
        if (this.answeredQuestionList == null)
        {
            return false;
        }

        bool found = false;

        foreach (var qID in this.answeredQuestionList)
        {
            if (qID == questID)
            {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Adds the ID only if it is not already present, so marking the same question twice leaves
    /// answeredCount unchanged.
    /// </summary>
    public void setQuestionAnswered(int questID)
    {
        if (this.answeredQuestionList == null)
        {
            this.answeredQuestionList = new List<int>();
        }

        bool found = false;

        foreach (var qID in this.answeredQuestionList)
        {
            if (qID == questID)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            this.answeredQuestionList.Add(questID);
        }
    }

    public virtual bool checkDataPrepared()
    {
        return false;
    }

    /// <summary>
    /// Virtual entry point for refreshing from JSON; the base reads only the common fields and
    /// CampaignTeam adds the team fields.
    /// </summary>
    public virtual bool parseInfoFromJson(JsonData jsData)
    {
        return this.parseBasicInfoFromJson(jsData);
    }

    /// <summary>
    /// Reads time used and score only when present as integers, otherwise keeping the old values.
    /// The answered list is replaced only when "answerd" is an array, whereas the correct list is
    /// always reset. Always returns true.
    /// </summary>
    protected bool parseBasicInfoFromJson(JsonData jsData)
    {
        JsonData jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.TIME_USED];
        if (null != jsValue && jsValue.IsInt)
        {
            this.timeCount = jsValue.ValueAsInt();
        }

        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.SCORE];
        if (null != jsValue && jsValue.IsInt)
        {
            this.score = jsValue.ValueAsInt();
        }
        
        ///used to set the right questions
        this.correctAnsweredList = new List<int>();
        var jsCorrectList = jsData["right"];
        if (jsCorrectList != null && jsCorrectList.IsArray)
        {
            IList<JsonData> questionIDList = jsCorrectList.ValueAsArray();
            foreach (var qid in questionIDList)
            {
                correctAnsweredList.Add(qid.ValueAsInt());
            }
        }

        var jsAnsweredInfo = jsData["answerd"];
        if (jsAnsweredInfo != null && jsAnsweredInfo.IsArray)
        {
            this.answeredQuestionList = new List<int>();
            IList<JsonData> questionIDList = jsAnsweredInfo.ValueAsArray();
            foreach (var qid in questionIDList)
            {
                this.answeredQuestionList.Add(qid.ValueAsInt());
            }
        }

        return true;
    }

    /// <summary>
    /// 初始化運行暫態數據，比如解析ID獲取對應的名字
    /// </summary>
    /// <param name="userDataMgr"></param>
    virtual public bool initalizeTransientData(UsersDataManager userDataMgr)
    {
        // The base class has nothing to resolve and reports failure; subclasses return true once
        // the main member's record is found.
        return false;
    }


    #region Interaction logic with server...
    /// <summary>
    /// setTimeUsed and setScore overwrite their values, while addScore accumulates on top of the
    /// current score.
    /// </summary>
    public void setTimeUsed(int t)
    {
        this.timeCount = t;
    }

    public void setScore(int newScore)
    {
        this.score = newScore;
    }

    public void addScore(int addValue)
    {
        this.score += addValue;
    }
    #endregion
}

/// <summary>
/// A team participant: its ID is the server team ID and its captain is the main member. Membership
/// is a dictionary whose keys, each mapped to itself, are user IDs. Member records live in the
/// non-serialized _memberList and are rebuilt from UsersDataManager after loading. Static helpers
/// build team request JSON and turn server codes into the enums below.
/// </summary>
[Serializable]
public class CampaignTeam : CampaignPaticipantUnit
{
    [NonSerialized]
    public List<UserDataInfo> _memberList = new List<UserDataInfo>();
    
    /// <summary>
    /// Used as a set, with each key mapped to itself; unlike _memberList it is serialized, so
    /// member IDs survive the cache round trip.
    /// </summary>
    protected Dictionary<int, int> _memberIDList = new Dictionary<int, int>();

    /// <summary>
    /// Values are cast directly from the server's integer "code", so their order must match the
    /// server's numbering; code 1, for example, reads as Succeed.
    /// </summary>
    public enum JoinState
    {
        Unknown = 0,
        Succeed,
        ModeNotAllow,
        MaxMember,
        PasswordError,
        TeamDismissed,
    }

    public enum CreateState
    {
        Unknown = 0,
        Succeed,
        MaxTeams,
        CreateModeClosed,
        ModeNotSupport,
        MultiTeamError,
    }

    /// <summary>
    /// User quit the team...
    /// </summary>
    public enum QuitState
    {
        Unknown = 0,
        Succeed,
        Error,
    }

    private string teamName = "Team_Name";

    public CampaignTeam(int cpnID, int serverTeamId, int memberLimit, bool pwd, int captainID, string fName) : base(cpnID, captainID)
    {
        this.participantUID = serverTeamId;
        this.maxMemebers = memberLimit;
        this.hasCodeForJoin = pwd;
        this.teamName = fName;
        // The captain is registered as a member at construction, before any member array is
        // merged.
        this._memberIDList.Add(captainID, captainID);
    }

    /// <summary>
    /// _memberList is not in the cache file: a loaded team starts with it empty.
    /// </summary>
    [OnDeserialized]
    private void onDeserialized(StreamingContext context)
    {
        this._memberList = new List<UserDataInfo>();
    }

    #region 數據版本自由度控制
    public override string friendlyName
    {
        get
        {
            return this.teamName;
        }
    }

    public List<UserDataInfo> memberList
    {
        get
        {
            return this._memberList;
        }
    }

    public Dictionary<int, int> memberIDCollection
    {
        get
        {
            return this._memberIDList;
        }
    }

    public int maxMemebers { get; private set; }

    public bool hasCodeForJoin { get; private set; }
    #endregion

    /// <summary>
    /// Checks the ID dictionary, so membership answers correctly before user records are resolved.
    /// </summary>
    public override bool hasMember(int member_uid)
    {
        return this._memberIDList.ContainsKey(member_uid);
    }

    /// <summary>
    /// 確認自己的信息是否已經準備完畢...
    /// </summary>
    /// <returns></returns>
    public override bool checkDataPrepared()
    {
        // Prepared means each member ID has one resolved record. With IDs {3,5} and records for 3
        // and 5 it returns true; if user 5 was missing from the manager, the counts 2 and 1 differ
        // and it returns false.
        if(this._memberIDList.Count != this._memberList.Count)
        {
            //all info is not ready yet..
            return false;
        }

        foreach(var memberInfo in this.memberList)
        {
            if(!this._memberIDList.ContainsKey(memberInfo.uid))
            {
                //Not all member infos are there...
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 初始化運行暫態數據，比如解析ID獲取對應的名字
    /// </summary>
    /// <param name="userDataMgr"></param>
    public override bool initalizeTransientData(UsersDataManager userDataMgr)
    {
        // Rebuilds member records from the ID dictionary and skips IDs the manager lacks. Returns
        // true only if the captain's record was found; other members may still be missing, which
        // checkDataPrepared detects.
        if (this._memberList == null)
        {
            this._memberList = new List<UserDataInfo>();
        }
        else
        {
            this._memberList.Clear();
        }

        //Update member list...
        foreach (var m in this._memberIDList)
        {
            if (userDataMgr.UserDataCollection.ContainsKey(m.Key))
            {
                this._memberList.Add(userDataMgr.UserDataCollection[m.Key]);
                if (m.Key == this.main_member_id)
                {
                    this._mainUserInfo = userDataMgr.UserDataCollection[m.Key];
                }
            }
        }

        return (this._mainUserInfo != null);
    }

    /// <summary>
    /// Adds an ID-only member without a record, so checkDataPrepared stays false until
    /// initalizeTransientData runs. A repeated captain ID is silent; other repeats are logged.
    /// </summary>
    public void addMemeber(int newMemberID)
    {
        if(!this._memberIDList.ContainsKey(newMemberID))
        {
            this._memberIDList.Add(newMemberID, newMemberID);
        }
        else if(main_member_id != newMemberID)
        {
            Debug.LogWarning("Member ID:" + newMemberID);
        }
    }

    /// <summary>
    /// Adds ID and record together, keeping both collections aligned; null is ignored and an
    /// existing member is not added twice.
    /// </summary>
    public void addMemeber(UserDataInfo newMember)
    {
        if(newMember == null)
        {
            return;
        }
        if (!this._memberIDList.ContainsKey(newMember.uid))
        {
            this._memberIDList.Add(newMember.uid, newMember.uid);
            this._memberList.Add(newMember);
        }
        else if (main_member_id != newMember.uid)
        {
            Debug.LogWarning("Member" + newMember.friendlyName + " already in team " + this.friendlyName);
        }
    }

    /// <summary>
    /// Removes the member from both collections; a null record does nothing.
    /// </summary>
    public void removeMember(UserDataInfo memberInfo)
    {
        if (memberInfo != null)
        {
            this._memberIDList.Remove(memberInfo.uid);
            this._memberList.Remove(memberInfo);
        }
    }

    /// <summary>
    /// Updates an existing team in place: common fields first, then name, size limit, password flag
    /// and captain, each kept when absent or of the wrong type. A member array replaces the whole
    /// membership, and because the captain is read first, a repeated captain ID inside it is not
    /// logged. Records in _memberList are not touched here.
    /// </summary>
    public override bool parseInfoFromJson(JsonData jsData)
    {
        //Teams parse first...
        bool parseResult = base.parseInfoFromJson(jsData);

        //Parse campaign self...
        JsonData jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.TEAM_NAME];
        if (null != jsValue && jsValue.IsString)
        {
            this.teamName = jsValue.ValueAsString();
        }

        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.MAX_MEMBER_LIMIT];
        if (null != jsValue && jsValue.IsInt)
        {
            this.maxMemebers = jsValue.ValueAsInt();
        }

        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.PWD_LOCK];
        if (null != jsValue && jsValue.IsBoolean)
        {
            this.hasCodeForJoin = jsValue.ValueAsBoolean();
        }

        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.CAPTAIN];
        if (null != jsValue && jsValue.IsInt)
        {
            this.main_member_id = jsValue.ValueAsInt();
        }

        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.MEMBER];
        if (null != jsValue && jsValue.IsArray)
        {
            // After the clear, the captain stays a member only if the array lists them.
            this._memberIDList.Clear();
            IList<JsonData> jsActiveCampaignMemberList = jsValue.ValueAsArray();
            foreach (var memberInfo in jsActiveCampaignMemberList)
            {
                if(memberInfo.IsInt)
                {
                    int memberID = memberInfo.ValueAsInt();
                    this.addMemeber(memberID);
                }
            }
        }

        return parseResult;
    }

    /// <summary>
    /// Builds a new team from JSON, with defaults for missing fields: empty name, limit 1, not
    /// locked, captain INVALID_ID. The constructor adds the captain and the member array is merged
    /// on top, so a captain who is also listed among the members appears once.
    /// </summary>
    public static CampaignTeam CreateFromJson(int cpnID, int teamID, JsonData jsData)
    {
        string tName = string.Empty;
        JsonData jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.TEAM_NAME];
        if (null != jsValue && jsValue.IsString)
        {
            tName = jsValue.ValueAsString();
        }

        int tMaxMember = 1;
        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.MAX_MEMBER_LIMIT];
        if (null != jsValue && jsValue.IsInt)
        {
            tMaxMember = jsValue.ValueAsInt();
        }

        bool tLocked = false;
        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.PWD_LOCK];
        if (null != jsValue && jsValue.IsBoolean)
        {
            tLocked = jsValue.ValueAsBoolean();
        }

        int captainID = CampaignPaticipantUnit.INVALID_ID;
        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.CAPTAIN];
        if (null != jsValue && jsValue.IsInt)
        {
            captainID = jsValue.ValueAsInt();
        }

        CampaignTeam team = new CampaignTeam(cpnID, teamID, tMaxMember, tLocked, captainID, tName);
        //Create team failed or other case of error...
        if (team == null)
        {
            return null;
        }
        team.parseBasicInfoFromJson(jsData);


        jsValue = jsData[SolvatiaServerJsonKey.CampaignParticipant.MEMBER];
        if (null != jsValue && jsValue.IsArray)
        {
            IList<JsonData> jsActiveCampaignMemberList = jsValue.ValueAsArray();
            foreach (var memberInfo in jsActiveCampaignMemberList)
            {
                if(memberInfo.IsInt)
                {
                    int memberID = memberInfo.ValueAsInt();
                    team.addMemeber(memberID);
                }
            }
        }

        return team;
    }

    #region Interface For game logic generating request string and parsing request result from server...
    /// <summary>
    /// Returns Unknown only when the content does not parse to an object. Otherwise the "code"
    /// value is cast, and a number outside the declared values gives an unnamed JoinState.
    /// </summary>
    public static JoinState ParseJoinState(string joinResultContent)
    {
        JsonData joinResult = JsonMapper.ToObject(joinResultContent);
        JoinState state = JoinState.Unknown;
        if(joinResult != null)
        {
            state = (JoinState)joinResult["code"].ValueAsInt();
        }
        return state;
    }

    /// <summary>
    /// teamdID is written only on Succeed, from the "id" field; for any other code the caller's
    /// value is left unchanged.
    /// </summary>
    public static CreateState ParseCreateState(string jsCreateTeamContent, ref int teamdID)
    {
        JsonData createResult = JsonMapper.ToObject(jsCreateTeamContent);
        CreateState state = CreateState.Unknown;
        if (createResult != null)
        {
            state = (CreateState)createResult["code"].ValueAsInt();

            if (state == CreateState.Succeed)
            {
                teamdID = createResult["id"].ValueAsInt();
            }
        }
        return state;
    }

    public static QuitState ParseQuitState(string jsQuitTeamContent)
    {
        JsonData result = JsonMapper.ToObject(jsQuitTeamContent);
        QuitState state = QuitState.Unknown;
        if (result != null)
        {
            state = (QuitState)result["code"].ValueAsInt();
        }
        return state;
    }

    /// <summary>
    /// The join code key is added only for a non-empty code.
    /// </summary>
    public static string CreateJoinCommand(string joinCode)
    {
        JsonData finalRequestData = new JsonData();
        
        if (!String.IsNullOrEmpty(joinCode))
        {
            finalRequestData[SolvatiaServerJsonKey.CampiagnTeamOperation.JOIN_CODE] = joinCode;
        }

        return JsonMapper.ToJson(finalRequestData);
    }
    
    /// <summary>
    /// Name and member limit are always sent; the password only when it is non-empty.
    /// </summary>
    public static string CreateCreateCommand(string fname, int maxMember, string pwd)
    {
        JsonData finalRequestData = new JsonData();

        finalRequestData[SolvatiaServerJsonKey.CampiagnTeamOperation.CREATE_TEAM_NAME] = fname;
        finalRequestData[SolvatiaServerJsonKey.CampiagnTeamOperation.CREATE_MAX_MEMBER] = maxMember;
        if (!String.IsNullOrEmpty(pwd))
        {
            finalRequestData[SolvatiaServerJsonKey.CampiagnTeamOperation.CREATE_TEAM_PWD] = pwd;
        }

        return JsonMapper.ToJson(finalRequestData);
    }

    public static string CreateQuitCommand(int teamID)
    {
        JsonData jsQuitData = new JsonData();
        jsQuitData[SolvatiaServerJsonKey.CampiagnTeamOperation.TEAM_ID] = teamID;

        return JsonMapper.ToJson(jsQuitData);
    }

    /// <summary>
    /// Requests this team's data by sending its participantUID as a one-element array.
    /// </summary>
    public string CreateGetPaticipantCommand()
    {
        JsonData request = new JsonData();
        JsonData jsIDList = new JsonData();
        jsIDList.SetJsonType(JsonType.Array);
        jsIDList.Add(this.participantUID);
        request[SolvatiaServerJsonKey.CampiagnTeamOperation.GET_TEAM] = jsIDList;

        return JsonMapper.ToJson(request);
    }

    /// <summary>
    /// The captain cannot be encoded: for memberID equal to main_member_id the list is sent empty,
    /// otherwise it holds that one ID.
    /// </summary>
    public string createKickMemberCommand(int memberID)
    {
        JsonData request = new JsonData();
        JsonData jsIDList = new JsonData();
        jsIDList.SetJsonType(JsonType.Array);
        if (memberID != this.main_member_id)
        {
            jsIDList.Add(memberID);
        }
        request[SolvatiaServerJsonKey.CampiagnTeamOperation.TEAM_ID_LIST] = jsIDList;

        return JsonMapper.ToJson(request);
    }
    #endregion
}
