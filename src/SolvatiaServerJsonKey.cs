/// <summary>
/// unified json keys for solvatia game server.
/// </summary>
public class SolvatiaServerJsonKey
{
	public SolvatiaServerJsonKey ()
	{

	}

	/// <summary>
	/// Keys of a campaign object in server responses.
	/// </summary>
	public static class Campaign
	{
		public static readonly string ID = "id";
		public static readonly string DESC = "description";
		public static readonly string TYPE = "type";
		public static readonly string TYPE_INDOOR = "indoor";
		public static readonly string TYPE_OUTDOOR = "outdoor";
		public static readonly string TEAM_TYPE = "team_type";
		public static readonly string TEAM_NONE = "personal";
		public static readonly string TEAM_PRESET = "preset_team";
		public static readonly string TEAM_FREE = "free_team";
		public static readonly string ALL_PARTICIPANTS = "participants_list";
		public static readonly string NAME = "name";
		public static readonly string ICON = "thumbnail";
		public static readonly string NODE_APPEAR_TYPE = "appear_type";
		public static readonly string BOUNDING = "polygon";
		public static readonly string TIME_LIMIT = "time_limit";
		public static readonly string QUEST_COUNT = "question_count";
		public static readonly string UPDATE_TIME = "updated_time";
		public static readonly string START_TIME = "start_time";
		public static readonly string FINISH_TIME = "finish_time";
		
		public static readonly string SCAN_INFO = "scan_info";
		
		public static readonly string AR_DAT_FILE = "campaign_dat_file";
		public static readonly string AR_XML_FILE = "campaign_xml_file";
		
		public static readonly string STATE = "status";
		public static readonly string STATE_ACTIVE = "active";
		public static readonly string STATE_INACTIVE = "inactive";
	}

	public static class CampaignJoinRequest
	{
		public static readonly string KEY_CODE = "act_key";
	}
	
	/// <summary>
	/// JOIN_CODE and CREATE_TEAM_PWD share the same key value, so one field serves both joining and
	/// creating a team.
	/// </summary>
	public static class CampiagnTeamOperation
	{
		public static readonly string GET_TEAM = "pks";
		public static readonly string JOIN_CODE = "pwd";
		public static readonly string TEAM_ID = "id";
		public static readonly string TEAM_ID_LIST = "ids";
		
		public static readonly string CREATE_TEAM_NAME = "team_name";
		public static readonly string CREATE_MAX_MEMBER = "max_member";
		public static readonly string CREATE_TEAM_PWD = "pwd";
	}
	
	/// <summary>
	/// TIME_LEFT has the same key value as QuestAnswer.CAMPAIGN_TIME.
	/// </summary>
	public static class CampaignJoin
	{
		public static readonly string CODE = "code";
		public static readonly string TIME_LEFT = "time_left";
		public static readonly string TIME_TO_START = "count_down";
	}
	
	/// <summary>
	/// Keys read by GameQuestionSet.parseFromData at the entry level and by
	/// GameQuestion.parseFromString inside the data node.
	/// </summary>
	public static class Quest
	{
		/// <summary>
		/// If this key is present, parseFromData returns true; otherwise the question id becomes 0.
		/// </summary>
		public static readonly string ID = "id";

		// for quest datasets, when downloaded, this is the real order, it should be parsed when loading game targets
		public static readonly string ORDER = "order_id";
		
		/// <summary>
		/// The nested object passed whole to GameQuestion.parseFromString.
		/// </summary>
		public static readonly string MAIN_DATA = "data";
		
		public static readonly string TYPE = "type"; // "scan" or "normal"
		/// <summary>
		/// The type string is compared against these two; anything else is treated as a common
		/// question.
		/// </summary>
		public static readonly string TYPE_AR = "scan";
		public static readonly string TYPE_COMMON = "normal";
		
		public static readonly string QUEST = "question";
		public static readonly string ANSWER = "answers";
		public static readonly string CORRECT = "correct";
		
		/// <summary>
		/// Both latitude and longitude must be present, or the default coordinate is kept.
		/// </summary>
		public static readonly string GeoLat = "latitude";
		public static readonly string GeoLng = "longitude";
		
		public static readonly string SCORE = "score";
		
		public static readonly string VIDEO = "video";
		public static readonly string IMAGE = "image";
		public static readonly string SCAN_INFO = "scan_info";
		
		/// <summary>
		/// Read inside the scan info object, not at the question's top level.
		/// </summary>
		public static readonly string AR_FRIENDLY_NAME = "name";
		public static readonly string AR_NAME = "ar_name";
		
		/// <summary>
		/// Read into GameQuestion.timeLimit; only a value above 0 counts as a time limit.
		/// </summary>
		public static readonly string TIME_LIMIT = "duration";
	}
	
	public static class QuestSubmit
	{
		public static readonly string SUBMIT_ANSWER = "answer";
	}
	
	/// <summary>
	/// Read by GameQuestionSet.ParseServerCheckResult; the code is cast to ServerCheckState and the
	/// time left is clamped to 0 or above.
	/// </summary>
	public static class QuestAnswer
	{
		public static readonly string CODE = "code";			// int, answer check result code
		public static readonly string CAMPAIGN_TIME = "time_left";
	}
	
	public static class CampaignParticipant
	{
		public static readonly string ID = "id";	// user id or team id , depending on campaign type
		public static readonly string UID = "uid";	// user id
		public static readonly string TEAM_NAME = "team_name";
		public static readonly string PWD_LOCK = "has_pwd";
		public static readonly string CAPTAIN = "captain";
		public static readonly string MEMBER = "member";
		public static readonly string MAX_MEMBER_LIMIT = "max_member";
		public static readonly string SCORE = "score";
		public static readonly string TIME_USED = "time_used";
		public static readonly string ANSWERD_COUNT = "ans_count";
		public static readonly string UPDATE_TIME = "updated_time";
	}
}
