/*
 * Holds one quiz question read from a server JSON node: its kind (plain Q&A or AR scan), text,
 * lettered answer strings, correct answer indices, score, optional intro image and video, AR scan
 * target and time limit. parseFromString resets the parsed fields and fills them from the node,
 * and checkAnswer later compares a player's chosen indices with the stored correct set.
 * isResourceReady combines private readiness flags for just the resources the parsed question
 * needs, so it means something only after parsing.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[Serializable] 
public class GameQuestion
{
#region properties

	/// <summary>
	/// The parser assigns only AR_Scan or CommonQA; any other or missing type string becomes
	/// CommonQA.
	/// </summary>
	public enum QuestType
	{
		CommonQA = 0,
		AR_Scan,
		Image_Upload,
	}
	public QuestType m_Type{ get; private set; }

	/// <summary>
	/// Starts true and ANDs in one flag per required resource, so a CommonQA question with no image
	/// or video is ready at once.
	/// </summary>
	public bool isResourceReady 
	{
		get 
		{
			bool isResReady = true;
			if( m_Type == QuestType.AR_Scan )
			{
				isResReady &= _isARTargetReady;
			}
			if( hasImage )
			{
				isResReady &= _isImageReady;
			}
			if( hasVideo )
			{
				isResReady &= _isVideoReady;
			}
			return isResReady;
		}
	}
	public bool hasImage{ get; private set; }
	public bool hasVideo{ get; private set; }
	public string introVideoLink{ get; private set; }
	public string imgThumbnail{ get; private set; }

	[Serializable]
	public struct QuestionScanInfo
	{
		public string arName;
		public string friendlyName;
	}

	/// <summary>
	/// Filled only when the question is AR_Scan and the node has a scan info object.
	/// </summary>
	protected QuestionScanInfo _scanInfo;
	public QuestionScanInfo scanInfo
	{
		get{
			return _scanInfo;
		}
	}

	public string question{ get; protected set; }

	// only will be parsed directly from web response
	protected List<string> answers = new List<string> ();
	/// <summary>
	/// Kept free of duplicates by the Contains checks in parseFromString, which checkAnswer relies
	/// on when it compares counts.
	/// </summary>
	protected List<int> correctIndices = new List<int> ();
	
	public int score{ get; private set; }

	/// <summary>
	/// A time limit of 0 or below means no limit; for example, 30 gives true and 0 gives false.
	/// </summary>
	public bool hasTimeLimit
	{
		get{ 
			return ( timeLimit > 0 );
		}
	}
	public int timeLimit{ get; private set; }
#endregion

#region local edit flags & resources
	private bool _isImageReady = false;
	private bool _isVideoReady = false;
	private bool _isARTargetReady = false;

#endregion

	
	/// <summary>
	/// Returns the list itself, so a caller's changes alter this question's answers.
	/// </summary>
	public List<string> getAnswerList()
	{
		return answers;
	}

	#region server json response parser
	/// <summary>
	/// Returns true on every path, including null input, where only the reset block runs.
	/// </summary>
	public bool parseFromString( JsonData jsData )
	{
		_isARTargetReady = false;
		hasImage = false;
		hasVideo = false;
		score = 0;
		timeLimit = 0;

		// Cleared so that parsing again does not add to the previous answers.
		answers.Clear ();
		correctIndices.Clear ();

		if (jsData != null) {
			JsonData typeData = jsData[SolvatiaServerJsonKey.Quest.TYPE];
			if( typeData != null && typeData.IsString )
			{
				string type = typeData.ValueAsString();
				if( type == SolvatiaServerJsonKey.Quest.TYPE_AR )
				{
					m_Type = QuestType.AR_Scan;
				}
				else if( type == SolvatiaServerJsonKey.Quest.TYPE_COMMON )
				{
					m_Type = QuestType.CommonQA;
				}
				else
				{
					m_Type = QuestType.CommonQA;
				}
			}
			else
			{
				m_Type = QuestType.CommonQA;
			}

			var questionData = jsData [SolvatiaServerJsonKey.Quest.QUEST];
			if (questionData != null && questionData.IsString)
				question = questionData.ValueAsString ();

			var answerData = jsData [SolvatiaServerJsonKey.Quest.ANSWER];
			if (answerData != null && answerData.IsArray) 
			{
				var jsConArray = answerData.ValueAsArray ();
				int count = jsConArray.Count;
				// Only as many answers as there are letter prefixes (26) are kept; the rest are
				// dropped with a warning.
				if (count > IndexPrefix.Length) {
					Debug.LogWarning ("Too much answer for selection");
					count = IndexPrefix.Length;
				}
					
				var prefixString = new StringBuilder ();
				for (int i = 0; i < count; i++) 
				{
					// The third answer "foo" becomes "C", then PrefixLinker, then "foo".
					prefixString.AppendFormat ("{0}{1}{2}", IndexPrefix[i], PrefixLinker, jsConArray[i].ValueAsString());
					answers.Add ( prefixString.ToString() );
					// Emptied so the next answer does not carry this one's text.
					prefixString.Remove ( 0, prefixString.Length );
				}
			}

			var correctData = jsData [SolvatiaServerJsonKey.Quest.CORRECT];
			// Accepts either an array of indices or a single integer index.
			if( correctData != null )
			{
				if( correctData.IsArray )
				{
					var answerArray = correctData.ValueAsArray();
					int correctCount = answerArray.Count;
					for( int j = 0; j < correctCount; ++j )
					{
						int correctIndice = correctData[j].ValueAsInt();
						if( !correctIndices.Contains( correctIndice ) )
						{
							correctIndices.Add( correctIndice );
						}
					}
				}
				else if( correctData.IsInt )
				{
					int correctIndice = correctData.ValueAsInt();
					if( !correctIndices.Contains( correctIndice ) )
					{
						correctIndices.Add( correctIndice );
					}
				}
			}

			var scoreData = jsData [SolvatiaServerJsonKey.Quest.SCORE];
			if (scoreData != null && scoreData.IsInt)
				score = scoreData.ValueAsInt ();

			if( m_Type == QuestType.AR_Scan )
			{
				var scanData = jsData [SolvatiaServerJsonKey.Quest.SCAN_INFO];
				if (scanData != null) 
				{
					_scanInfo = new QuestionScanInfo ();
					var arName = scanData[SolvatiaServerJsonKey.Quest.AR_NAME];
					if( arName != null )
						_scanInfo.arName = arName.ValueAsString();
					var friendlyName = scanData[SolvatiaServerJsonKey.Quest.AR_FRIENDLY_NAME];
					if( friendlyName != null )
						_scanInfo.friendlyName = friendlyName.ValueAsString();
				}
			}

			// The mere presence of the key marks the question as having a video.
			var introVideoData = jsData [SolvatiaServerJsonKey.Quest.VIDEO];
			if (introVideoData != null) 
			{
				hasVideo = true;
				introVideoLink = introVideoData.ValueAsString ();
			}
			else
			{
				hasVideo = false;
			}

			var introImgData = jsData [SolvatiaServerJsonKey.Quest.IMAGE];
			if (introImgData != null) 
			{
				hasImage = true;
				imgThumbnail = introImgData.ValueAsString ();
			}
			else
			{
				hasImage = false;
			}

			var timeLimitData = jsData [SolvatiaServerJsonKey.Quest.TIME_LIMIT];
			if( timeLimitData != null )
			{
				timeLimit = timeLimitData.ValueAsInt();
			}
		}
		return true;
	}
	#endregion

	/// <summary>
	/// The counts must match and every selected index must be correct; for example, correct {0,2}
	/// accepts {2,0} but rejects {0}, by count, and {0,1}, by membership.
	/// </summary>
	public bool checkAnswer( HashSet<int> selectedIndices )
	{
		bool isCorrectSelection = true;
		if( selectedIndices.Count == correctIndices.Count )
		{
			foreach( var selectedIndice in selectedIndices )
			{
				if(!correctIndices.Contains( selectedIndice ) )
				{
					isCorrectSelection = false;
					break;
				}
			}
		}
		else
		{
			isCorrectSelection = false;
		}
		return isCorrectSelection;
	}

	// question list view will use prefix string for long answers
	protected static string[] IndexPrefix = {
		"A", "B", "C", "D", "E", "F", "G", "H", "I",
		"J", "K", "L", "M", "N", "O", "P", "Q", "R",
		"S", "T", "U", "V", "W", "X", "Y", "Z"
	};
	protected static string PrefixLinker = "、";
}
