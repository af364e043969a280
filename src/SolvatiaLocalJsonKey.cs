/// <summary>
/// unified json keys for solvatia game server. local keys for instance view / cached data, and user data.
/// </summary>
public class SolvatiaLocalJsonKey
{
	public SolvatiaLocalJsonKey ()
	{

	}

	/// <summary>
	/// Keys for campaign data cached locally on the device.
	/// </summary>
	public static class Campaign
	{
		public static readonly string TYPE = "type";
		public static readonly string TYPE_FIXED_COORD = "FixedCoord";
		
		public static readonly string QUEST_TYPE = "quest_type";
		public static readonly string VERSION = "ver";
		public static readonly string USR_ID = "user_id";
		public static readonly string ID = "id";

		public static readonly string UPDATE_TIME = "updated_time";		// cache data's date
		public static readonly string START_TIME = "start_time";
		public static readonly string FINISH_TIME = "finish_time";

		public static readonly string DM_GAME = "capture";

		public static readonly string CAPTURE_BOUND = "bounds";

		public static readonly string REMAIN_TIME = "time_left";
		public static readonly string REMAIN_TIME_STAMP = "remain_time_stamp";	// seconds unix time stamp
		public static readonly string ANSWERED_COUNT = "answered_count";

		public static readonly string QUEST_COUNT = "quest_count"; // total quest count
	}

	/// <summary>
	/// Keys written by GameQuestionSet.ToNativeInteractiveJson for each question.
	/// </summary>
	public static class Question
	{
		public static readonly string QUEST = "quest";
		public static readonly string ID = "id";
		/// <summary>
		/// Holds a two-element array, longitude then latitude.
		/// </summary>
		public static readonly string COORD = "coord";
		public static readonly string ANSWERED = "answered";
		public static readonly string SCORE = "score";

		public static readonly string TYPE = "type";
		/// <summary>
		/// Same values as the server's quest type strings, so a type keeps the same spelling on
		/// both sides.
		/// </summary>
		public static readonly string TYPE_AR = "scan";
		public static readonly string TYPE_COMMON = "normal";
	}
}
