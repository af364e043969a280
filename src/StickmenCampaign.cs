/*
 * Builds a campaign from server JSON and keeps its participant records in step with later server
 * replies. ParseFromData fills the scalar fields, the scan-file info and the participant ID list,
 * then calls updateState so the state reflects the start and finish times. The ID list and the
 * unit list are shared state: the parse, add and remove methods change both. Join replies are
 * decoded separately into a JoinState and timers. ToNativeInteractiveJson and
 * getPaticipantsInfoPostCommand turn the state back into JSON for the game layer and for
 * participant requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class StickmenCampaign : System.IComparable<StickmenCampaign>
{
    /// <summary>
    /// How quest nodes appear. ParseFromData maps the string "p" to DM_Capture and any other string
    /// to Common. When the key is absent the property keeps its default of 0, which is Unknown.
    /// </summary>
    public enum QuestNodeType
    {
        Unknown = 0,
        Common,
        DM_Capture
    }
    /// <summary>
    /// Values grow from Finished up to Running. CompareTo relies on this order to rank active
    /// campaigns ahead of finished ones.
    /// </summary>
    public enum CampaignState
    {
        Unknown = -1,
        Finished = 1,
        Inactive,
        WaitForStart,
        Running,
        Count,
    }

    /// <summary>
    /// ParseFromData assigns only Indoor or Outdoor. If the type key is missing or unmatched, the
    /// auto-property keeps its default of 0, which is Indoor rather than Unknown.
    /// </summary>
    public enum CampaignType
    {
        Unknown = -1,
        Indoor,
        Outdoor,
        GradeChecking
    }

    /// <summary>
    /// None makes each participant an individual CampaignMemberPerson. PresetTeam and FreeTeam make
    /// each participant a CampaignTeam, and only then does removeTeam take effect.
    /// </summary>
    public enum CampaignTeamType
    {
        None = 0,
        PresetTeam,
        FreeTeam
    }

    /// <summary>
    /// The numeric values must match the integer result code in the server's join reply, because
    /// ParseServerJoinResultData casts that code straight to this enum.
    /// </summary>
    public enum JoinState
    {
        Unknown = 0,
        Succeed = 1,
        SchoolError = 2,
        PasswordError = 3,
        Expired = 4,
        NonStudentAccount = 5
    }

    public enum CampaignFinishType
    {
        NotStartYet = 0,
        TimesUp = 1,
        Expired = 2,
        Cleared = 3,
    }

    public delegate void onCampaignPaticipantsPrepared();

    public DateTime startTime;
    public DateTime finishTime;
    public DateTime lastUpdateTime;

    /// <summary>
    /// Written as the version field of ToNativeInteractiveJson.
    /// </summary>
    private static int CCS_JSON_VERSION = 1;
    /// <summary>
    /// Remaining time in whatever unit the server sends. It is paired with _localLeftTimeStamp so
    /// readers can work out how much of it has passed locally.
    /// </summary>
    [System.NonSerialized]
    private int _campaignTimeLeft;

    /// <summary>
    /// Local clock time at which _campaignTimeLeft was last set by setCampaignLeftTime.
    /// </summary>
    [System.NonSerialized]
    private DateTime _localLeftTimeStamp;

    public QuestNodeType questNodeType { get; private set; }

    /// <summary>
    /// Raw JSON text of the server's bounding data, kept unparsed until ToNativeInteractiveJson
    /// rebuilds it for DM_Capture campaigns.
    /// </summary>
    private string boundingPloygonContent;

    /// <summary>
    /// Set by constructTransientData and true only when every participant unit initialised its
    /// transient data.
    /// </summary>
    [System.NonSerialized]
    private bool LegalCampaign;

    public string description { get; private set; }
    public CampaignTeamType teamType { get; protected set; }

    /// <summary>
    /// Participant IDs in server order. After a full participant refresh it is rebuilt from
    /// _paticipant, so both lists hold the same IDs in the same order.
    /// </summary>
    private List<int> _ParticipantsID = new List<int>();
    private List<CampaignPaticipantUnit> _paticipant = new List<CampaignPaticipantUnit>();

    /// <summary>
    /// Both properties return the live lists, not copies, so callers that change them also change
    /// this campaign.
    /// </summary>
    public List<int> paticipantsIDList { get { return _ParticipantsID; } }
    public List<CampaignPaticipantUnit> paticipantsList { get { return _paticipant; } }

    public int schoolID { get; protected set; }
    public CampaignType campaignType { get; private set; }
    public int campaignUID { get; private set; }
    public string campaignName { get; private set; }
    public CampaignState campaignState { get; private set; }

    public CampaignScanInfo scanInfo { get; protected set; }

    [System.Serializable]
    public class CampaignScanInfo
    {
        public string dataFile;
        public string xmlFile;
    }


    /// <summary>
    /// ParseFromData sets campaignUID to -1 when the ID key is missing, which makes the campaign
    /// invalid.
    /// </summary>
    public bool isValid
    {
        get
        {
            return !(campaignUID == -1);
        }
    }

    public string iconPath { get; protected set; }

    public int participantTimeLimit { get; protected set; }
    public int questionCount { get; protected set; }
    public int userTimeLeft { get { return _campaignTimeLeft; } }
    public DateTime timeStampOfStartCountingTimeLeft { get { return _localLeftTimeStamp; } }

    protected StickmenCampaign(int school, int user)
    {
        schoolID = school;
    }

    /// <summary>
    /// Each optional key that is missing leaves a documented fallback: UID -1, empty description,
    /// zero time limit and question count, and a null scanInfo when there is no scan block.
    /// updateState runs last, so the final state comes from the time fields.
    /// </summary>
    public static StickmenCampaign ParseFromData(
            int school,
            int user,
            JsonData content)
    {
        StickmenCampaign campaign = new StickmenCampaign(school, user);

        JsonData currentContent = content[SolvatiaServerJsonKey.Campaign.ID];
        if (currentContent != null)
        {
            campaign.campaignUID = currentContent.ValueAsInt();
        }
        else
        {
            campaign.campaignUID = -1;
        }
        currentContent = content[SolvatiaServerJsonKey.Campaign.TYPE];
        if (currentContent != null)
        {
            string campaignTypeString = currentContent.ValueAsString();
            if (campaignTypeString.CompareTo(SolvatiaServerJsonKey.Campaign.TYPE_INDOOR) == 0)
            {
                campaign.campaignType = CampaignType.Indoor;
            }
            else if (campaignTypeString.CompareTo(SolvatiaServerJsonKey.Campaign.TYPE_OUTDOOR) == 0)
            {
                campaign.campaignType = CampaignType.Outdoor;
            }
        }

        CampaignTeamType teamType = CampaignTeamType.None;
        currentContent = content[SolvatiaServerJsonKey.Campaign.TEAM_TYPE];
        if (currentContent != null)
        {
            string teamTypeString = currentContent.ValueAsString();
            if (teamTypeString.CompareTo(SolvatiaServerJsonKey.Campaign.TEAM_FREE) == 0)
            {
                teamType = CampaignTeamType.FreeTeam;
            }
            else if (teamTypeString.CompareTo(SolvatiaServerJsonKey.Campaign.TEAM_PRESET) == 0)
            {
                teamType = CampaignTeamType.PresetTeam;
            }
        }
        campaign.teamType = teamType;

        // Fills paticipantsIDList from the same payload. The full unit records arrive later
        // through parseParticipantsData.
        campaign.innerParsePaticipantsID(content);

        currentContent = content[SolvatiaServerJsonKey.Campaign.DESC];
        if (currentContent != null && currentContent.IsString)
        {
            campaign.description = currentContent.ValueAsString();
        }
        else
        {
            campaign.description = string.Empty;
        }

        currentContent = content[SolvatiaServerJsonKey.Campaign.TIME_LIMIT];
        if (currentContent != null && currentContent.IsInt)
        {
            campaign.participantTimeLimit = currentContent.ValueAsInt();
        }
        else
        {
            campaign.participantTimeLimit = 0;
        }
        currentContent = content[SolvatiaServerJsonKey.Campaign.QUEST_COUNT];
        if (currentContent != null && currentContent.IsInt)
        {
            campaign.questionCount = currentContent.ValueAsInt();
        }
        else
        {
            campaign.questionCount = 0;
        }

        JsonData textureSubPathContent = content[SolvatiaServerJsonKey.Campaign.ICON];
        if (textureSubPathContent != null && textureSubPathContent.IsString)
        {
            campaign.iconPath = textureSubPathContent.ValueAsString();
        }

        // scanInfo is created whenever the block exists, even if neither file key is present.
        // getDownloadList then returns true with nothing added.
        JsonData arInfoContent = content[SolvatiaServerJsonKey.Campaign.SCAN_INFO];
        if (arInfoContent != null)
        {
            campaign.scanInfo = new CampaignScanInfo();
            JsonData arDatFileContent = arInfoContent[SolvatiaServerJsonKey.Campaign.AR_DAT_FILE];
            if (arDatFileContent != null)
            {
                campaign.scanInfo.dataFile = arDatFileContent.ValueAsString();
            }

            JsonData arXmlFileContent = arInfoContent[SolvatiaServerJsonKey.Campaign.AR_XML_FILE];
            if (arXmlFileContent != null)
            {
                campaign.scanInfo.xmlFile = arXmlFileContent.ValueAsString();
            }
        }

        currentContent = content[SolvatiaServerJsonKey.Campaign.NAME];
        if (currentContent != null)
        {
            campaign.campaignName = currentContent.ValueAsString();
        }

        campaign.lastUpdateTime = SolvatiaServerTimeUtils.FromServerTimeJson(
                content[SolvatiaServerJsonKey.Campaign.UPDATE_TIME]);

        campaign.startTime = SolvatiaServerTimeUtils.FromServerTimeJson(
                content[SolvatiaServerJsonKey.Campaign.START_TIME]);

        campaign.finishTime = SolvatiaServerTimeUtils.FromServerTimeJson(
                content[SolvatiaServerJsonKey.Campaign.FINISH_TIME]);


        currentContent = content[SolvatiaServerJsonKey.Campaign.BOUNDING];
        if (currentContent != null)
        {
            // The bounding value is stored as JSON text rather than a JsonData object.
            campaign.boundingPloygonContent = currentContent.ToJson();
        }

        currentContent = content[SolvatiaServerJsonKey.Campaign.NODE_APPEAR_TYPE];
        if (currentContent != null && currentContent.IsString)
        {
            string nodeTypeString = currentContent.ValueAsString();
            if (nodeTypeString.CompareTo("p") == 0)
            {
                campaign.questNodeType = QuestNodeType.DM_Capture;
            }
            else
            {
                campaign.questNodeType = QuestNodeType.Common;
            }

        }

        // The server state only tells active from inactive. WaitForStart is a provisional value
        // that updateState replaces straight away from the times, while Inactive is kept.
        currentContent = content[SolvatiaServerJsonKey.Campaign.STATE];
        if (currentContent != null)
        {
            string campaignStateString = currentContent.ValueAsString();
            if (campaignStateString == SolvatiaServerJsonKey.Campaign.STATE_ACTIVE)
            {
                campaign.campaignState = CampaignState.WaitForStart;
            }
            else
            {
                campaign.campaignState = CampaignState.Inactive;
            }

        }

        campaign.updateState();

        return campaign;
    }

    #region == 包表 == 团队数据解析相关 ==


    /// <summary>
    /// Returns false only when the text parses to null. Otherwise the ID list is replaced, and it
    /// is left empty if the participants key is absent or not an array.
    /// </summary>
    public bool parsePaticipantsID(string contentData)
    {
        JsonData content = JsonMapper.ToObject(contentData);
        if (content != null)
        {
            innerParsePaticipantsID(content);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the existing list first, so each call replaces the IDs rather than appending to them.
    /// </summary>
    private void innerParsePaticipantsID(JsonData content)
    {
        if (_ParticipantsID == null)
        {
            _ParticipantsID = new List<int>();
        }
        else
        {
            _ParticipantsID.Clear();
        }

        JsonData _ParticipantsContent = content[SolvatiaServerJsonKey.Campaign.ALL_PARTICIPANTS];
        if (_ParticipantsContent != null && _ParticipantsContent.IsArray)
        {
            IList<JsonData> results = _ParticipantsContent.ValueAsArray();
            foreach (JsonData element in results)
            {
                _ParticipantsID.Add(element.ValueAsInt());
            }
        }
    }


    /// <summary>
    /// Existing units matched by ID are updated in place, and unknown IDs create a new unit of the
    /// kind the team type calls for. With fullPaticipantsData, units missing from the reply are
    /// dropped and the ID list is rebuilt. Example: units 5, 7 and 9 with a reply holding 7 and 11
    /// leaves 7 updated and 11 added, and the list becomes [7, 11].
    /// </summary>
    public void parseParticipantsData(string contentData, bool fullPaticipantsData = false)
    {
        JsonData content = JsonMapper.ToObject(contentData);
        // A null parse result or a non-array is rejected with a warning.
        if (content == null || !content.IsArray)
        {
            Debug.LogWarning("Cannot parse Json Participant Data: " + contentData);
            return;
        }
        HashSet<int> IDs = new HashSet<int>();
        IList<JsonData> results = content.ValueAsArray();
        foreach (JsonData element in results)
        {
            // The ID key is tried first and the UID key is the fallback. The value must be an
            // integer, or the element is logged and skipped.
            JsonData _UIDContent = element[SolvatiaServerJsonKey.CampaignParticipant.ID];
            if (_UIDContent == null)
            {
                _UIDContent = element[SolvatiaServerJsonKey.CampaignParticipant.UID];
            }
            if (_UIDContent != null && _UIDContent.IsInt)
            {
                int _UID = _UIDContent.ValueAsInt();
                IDs.Add(_UID);
                CampaignPaticipantUnit cpu = getParticipants(_UID);
                if (cpu != null)
                {
                    cpu.parseInfoFromJson(element);
                }
                else
                {
                    if (teamType == CampaignTeamType.None)
                    {
                        cpu = CampaignMemberPerson.CreateFromJson(campaignUID, _UID, element, StickmenNetwork.Instance.userDataManager.UserDataCollection);
                    }
                    else if (teamType == CampaignTeamType.FreeTeam ||
                            teamType == CampaignTeamType.PresetTeam)
                    {
                        cpu = CampaignTeam.CreateFromJson(campaignUID, _UID, element);
                    }

                    // cpu stays null when teamType is outside the three named values. In that case
                    // nothing is added, although the ID is still recorded in IDs.
                    if (cpu != null)
                        _paticipant.Add(cpu);
                }
            }
            else
            {
                Debug.LogWarning("Campaign Participant data error: " + element.ToString());
            }
        }
        if (fullPaticipantsData)
        {
            // remove from old list.
            int i = 0;
            // The index only advances when nothing is removed, so the element that shifts into the
            // freed slot is still checked.
            while (i < paticipantsList.Count)
            {
                if (!IDs.Contains(paticipantsList[i].participantUID))
                {
                    paticipantsList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            _ParticipantsID.Clear();
            foreach (CampaignPaticipantUnit cpu in _paticipant)
            {
                _ParticipantsID.Add(cpu.participantUID);
            }
        }
    }


    /// <summary>
    /// Only updates units that already exist; unknown uids are ignored and no units are created.
    /// Elements are matched on the literal "uid" key, without the integer check used in
    /// parseParticipantsData.
    /// </summary>
    public void parseParticipantsMarks(string contentData)
    {
        JsonData content = JsonMapper.ToObject(contentData);
        if (content == null || !content.IsArray)
        {
            Debug.LogWarning("Cannot parse Json Participant Data: " + contentData);
            return;
        }
        IList<JsonData> results = content.ValueAsArray();
        foreach (JsonData element in results)
        {
            JsonData _UIDContent = element["uid"];
            if (_UIDContent != null)
            {
                int _UID = _UIDContent.ValueAsInt();
                CampaignPaticipantUnit cpu = getParticipants(_UID);
                if (cpu != null)
                {
                    cpu.parseInfoFromJson(element);
                }
            }
        }
    }

    public void updatePaticipantsMarks(StickmenNetwork.CommonDataCallback callback)
    {
        StickmenNetwork.Instance.UpdateCampaignPaticipantsMarks(this, callback);
    }

    /// <summary>
    /// Returns the first unit whose hasMember accepts the user ID. This can be a team containing
    /// that member rather than a unit with that participant ID.
    /// </summary>
    public CampaignPaticipantUnit getParticipantsByMemberId(int uid)
    {
        foreach (var unit in _paticipant)
        {
            if (unit.hasMember(uid))
                return unit;
        }
        return null;
    }

    /// <summary>
    /// Linear search by participant ID that returns the first match, or null if there is none.
    /// </summary>
    public CampaignPaticipantUnit getParticipants(int pID)
    {
        foreach (var unit in _paticipant)
        {
            if (unit.participantUID == pID)
                return unit;
        }
        return null;
    }

    #endregion == 包标 ==


    /// <summary>
    /// Uses the local clock. For example, with a start of 10:00, a finish of 12:00 and a current
    /// time of 11:00 the state becomes Running, and at 12:00 or later it becomes Finished. Inactive
    /// is never changed here, so only the server can bring a campaign online.
    /// </summary>
    public void updateState()
    {
        if (campaignState == CampaignState.Inactive)
        {
            return;
        }
        DateTime now = DateTime.Now;
        if (now < startTime)
        {
            campaignState = CampaignState.WaitForStart;
        }
        else if (now >= startTime && now < finishTime)
        {
            campaignState = CampaignState.Running;
        }
        else if (now >= finishTime)
        {
            campaignState = CampaignState.Finished;
        }
    }

    #region == 时间控制 ==
    /// <summary>
    /// Records the current local time alongside the value so that ToNativeInteractiveJson can
    /// export both the remaining time and when counting began.
    /// </summary>
    public void setCampaignLeftTime(int t)
    {
        _localLeftTimeStamp = DateTime.Now;
        _campaignTimeLeft = t;
    }

    #endregion == 时间控制 ==


    #region == 游戏进入 ==
    /// <summary>
    /// Both out values are zeroed first and are only filled when the code is Succeed and the
    /// matching key holds an integer. Unknown is returned when the text fails to parse or the code
    /// is missing or not an integer. Other integer codes pass through unchanged, even ones with no
    /// named member.
    /// </summary>
    public static JoinState ParseServerJoinResultData(
            string joinResultContent, out int campaignLeftTime, out int timeToStart)
    {
        campaignLeftTime = 0;
        timeToStart = 0;

        JsonData content = JsonMapper.ToObject(joinResultContent);
        if (content != null)
        {
            JsonData resultContent = content[SolvatiaServerJsonKey.CampaignJoin.CODE];
            if (resultContent != null && resultContent.IsInt)
            {
                JoinState result = (JoinState)resultContent.ValueAsInt();
                if (result == JoinState.Succeed)
                {
                    JsonData timeContent = content[SolvatiaServerJsonKey.CampaignJoin.TIME_LEFT];
                    if (timeContent != null && timeContent.IsInt)
                    {
                        campaignLeftTime = timeContent.ValueAsInt();
                    }

                    timeContent = content[SolvatiaServerJsonKey.CampaignJoin.TIME_TO_START];
                    if (timeContent != null && timeContent.IsInt)
                    {
                        timeToStart = timeContent.ValueAsInt();
                    }
                }
                return result;
            }
        }
        return JoinState.Unknown;
    }
    #endregion

    #region == 游戏数据相关 ==
    /// <summary>
    /// Builds the JSON for the native game side. All times are converted to Unix timestamps, and
    /// the user ID comes from the current login result.
    /// </summary>
    public JsonData ToNativeInteractiveJson()
    {
        JsonData root = new JsonData();
        root[SolvatiaLocalJsonKey.Campaign.TYPE] = SolvatiaLocalJsonKey.Campaign.TYPE_FIXED_COORD;
        root[SolvatiaLocalJsonKey.Campaign.QUEST_TYPE] = (int)questNodeType;

        // Should always use CCS Version 1, since I don't want it to update, that's why I hide it here.
        root[SolvatiaLocalJsonKey.Campaign.VERSION] = CCS_JSON_VERSION;

        root[SolvatiaLocalJsonKey.Campaign.ID] = campaignUID;

        root[SolvatiaLocalJsonKey.Campaign.USR_ID] = StickmenNetwork.Instance.loginResult.userId;

        root[SolvatiaLocalJsonKey.Campaign.START_TIME] = SolvatiaServerTimeUtils.ConvertToUnixFormatTimeStamp(startTime);
        root[SolvatiaLocalJsonKey.Campaign.FINISH_TIME] = SolvatiaServerTimeUtils.ConvertToUnixFormatTimeStamp(finishTime);

        root[SolvatiaLocalJsonKey.Campaign.REMAIN_TIME] = userTimeLeft;
        root[SolvatiaLocalJsonKey.Campaign.REMAIN_TIME_STAMP] = SolvatiaServerTimeUtils.ConvertToUnixFormatTimeStamp(timeStampOfStartCountingTimeLeft);

        // The capture bound is parsed back from the text kept during ParseFromData; if the
        // campaign had no bounding data that text is null and the bound is written as null.
        if (questNodeType == QuestNodeType.DM_Capture)
        {
            JsonData dmGameContent = new JsonData();

            dmGameContent[SolvatiaLocalJsonKey.Campaign.CAPTURE_BOUND] = boundingPloygonContent != null ? JsonMapper.ToObject(boundingPloygonContent) : null;
            root[SolvatiaLocalJsonKey.Campaign.DM_GAME] = dmGameContent;
        }

        root[SolvatiaLocalJsonKey.Campaign.QUEST_COUNT] = questionCount;

        return root;
    }

    #endregion


    /// <summary>
    /// Returns a display label for each named state, falling back to the first label for Unknown,
    /// Count or unnamed values.
    /// </summary>
    public string getStateString()
    {
        string stateString = "未知";
        switch (campaignState)
        {
            case CampaignState.WaitForStart:
                stateString = "未开始";
                break;
            case CampaignState.Running:
                stateString = "进行中";
                break;
            case CampaignState.Finished:
                stateString = "结束";
                break;
            case CampaignState.Inactive:
                stateString = "未上线";
                break;
            default:
                break;
        }
        return stateString;
    }

    public string getCampaignDurationString()
    {
        return SolvatiaServerTimeUtils.ToSolvatiaLocalTimeString(this.startTime) + " - " + SolvatiaServerTimeUtils.ToSolvatiaLocalTimeString(this.finishTime);
    }
    #region IComparable<StickmenCampaign> Members

    /// <summary>
    /// Sorts in descending order on three keys. Higher states come first (Running, then
    /// WaitForStart, Inactive and Finished), then later start times, then later finish times. For
    /// example, Running (4) against Finished (1) gives a positive CompareTo, which is negated, so
    /// the Running campaign sorts earlier.
    /// </summary>
    public int CompareTo(StickmenCampaign other)
    {
        if (this.campaignState != other.campaignState)
        {
            return -this.campaignState.CompareTo(other.campaignState);
        }
        else if (this.startTime != other.startTime)
        {
            return -this.startTime.CompareTo(other.startTime);
        }

        return -this.finishTime.CompareTo(other.finishTime);
    }

    /// <summary>
    /// Adds only the non-empty scan file paths to the caller's list. It returns false only when
    /// there is no scan info, so true can still mean nothing was added.
    /// </summary>
    public bool getDownloadList(ref List<string> resList)
    {
        if (scanInfo != null)
        {
            if (!string.IsNullOrEmpty(scanInfo.dataFile))
            {
                resList.Add(scanInfo.dataFile);
            }
            if (!string.IsNullOrEmpty(scanInfo.xmlFile))
            {
                resList.Add(scanInfo.xmlFile);
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    public string getLocalDataFolder()
    {
        return GlobalSettings.GetSchoolCampaignDataFolder(schoolID);
    }

    #endregion

    /// <summary>
    /// Uses non-short-circuit &amp;= so that every unit is initialised even after one fails. With
    /// no participants the campaign counts as legal.
    /// </summary>
    public void constructTransientData(UsersDataManager userDataMgr)
    {
        bool allInitialized = true;
        foreach (var part in _paticipant)
        {
            allInitialized &= part.initalizeTransientData(userDataMgr);
        }
        this.LegalCampaign = allInitialized;
    }
    public bool IsLegalCampaign { get { return LegalCampaign; } }

    /// <summary>
    /// Appends to both lists without checking for an existing team ID, so calling it twice with the
    /// same ID leaves duplicates.
    /// </summary>
    public CampaignTeam addNewTeam(int cpnID, int teamID, string teamName, int maxTeamMember, bool hasPWD, int captainID)
    {
        CampaignTeam team = new CampaignTeam(cpnID, teamID, maxTeamMember, hasPWD, captainID, teamName);
        _ParticipantsID.Add(teamID);
        _paticipant.Add(team);
        return team;
    }

    /// <summary>
    /// Returns false when getParticipants finds a unit for main_member_id. Otherwise both lists get
    /// the unit and its participantUID.
    /// </summary>
    public bool addPaticipant(CampaignPaticipantUnit unit)
    {
        if (getParticipants(unit.main_member_id) != null)
        {
            return false;
        }
        _ParticipantsID.Add(unit.participantUID);
        _paticipant.Add(unit);
        return true;
    }

    /// <summary>
    /// Does nothing for a null team or when teamType is None. Otherwise the ID and the unit are
    /// removed from their lists separately.
    /// </summary>
    public void removeTeam(CampaignTeam team)
    {
        if (team != null && teamType != CampaignTeamType.None)
        {
            _ParticipantsID.Remove(team.participantUID);
            _paticipant.Remove(team);
        }
    }

    /// <summary>
    /// The array type is set explicitly so that the ID array is written as a JSON array even when
    /// no IDs are added. The result is the request text for fetching the full participant data.
    /// </summary>
    public string getPaticipantsInfoPostCommand()
    {
        JsonData root = new JsonData();
        JsonData idArray = new JsonData();
        idArray.SetJsonType(JsonType.Array);
        if (_ParticipantsID != null && _ParticipantsID.Count > 0)
        {
            foreach (int id in _ParticipantsID)
            {
                idArray.Add(id);
            }
        }
        root[SolvatiaServerJsonKey.CampiagnTeamOperation.GET_TEAM] = idArray;
        return JsonMapper.ToJson(root);
    }
}
