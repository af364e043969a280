/*
 * Wraps one downloaded question entry: parseFromData reads its id, order, map coordinates and the
 * nested question node, which it hands to GameQuestion for parsing. The set can then be exported
 * as local JSON, asked for the media links to download, and sorted by order id. Static helpers
 * turn server answer-check and capture responses into enum codes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

#region Questions
// Game Question Data Sets
// will bulk download to cache directory.
[Serializable]
public class GameQuestionSet : IComparable<GameQuestionSet>
{
	public int campaignUID{ get; protected set; }
	public int questionUID{ get; protected set; }
	
	public GeoCoord coord{ get; protected set; }

	public List<GameQuestion> questionList{ get; protected set; }
	public int schoolID{ get; protected set; }
	
	/// <summary>
	/// Taken from the server order key, or replaced by SetToLocalOrder; CompareTo sorts on it.
	/// </summary>
	private int _orderID;
	public int OrderID
	{
		get{ 
		    return _orderID;
		}
	}

	public void SetToLocalOrder( int index )
	{
		_orderID = index;
	}
	
	public GameQuestionSet( int school )
	{
		schoolID = school;
	}

	public void setAnswerProcessed( QAGameResult gameResult, CampaignPaticipantUnit joinedUnit )
	{
		joinedUnit.setQuestionAnswered( questionUID );
	}

	/// <summary>
	/// The server's integer code is cast straight to these values (0 to 5 in declaration order), so
	/// reordering them changes how codes are read.
	/// </summary>
	public enum ServerCheckState
	{
		ErrorState = 0,
		ProcessSucceed, // ok
		Answered, //questId
		Expired, 
		InvalidCampaign,
		NotInCampaign,
	}
	/// <summary>
	/// campaignTimeLeft is -1 when absent and clamped to 0 or above when present; with no integer
	/// code the result is ErrorState.
	/// </summary>
	public static ServerCheckState ParseServerCheckResult( string resultStr, out int campaignTimeLeft )
	{
		campaignTimeLeft = -1;
		ServerCheckState result = ServerCheckState.ErrorState;
		JsonData jsData = JsonMapper.ToObject (resultStr);
		if (jsData != null) 
		{
			var timeLeftData = jsData[SolvatiaServerJsonKey.QuestAnswer.CAMPAIGN_TIME];
			if( timeLeftData != null && timeLeftData.IsInt )
			{
				campaignTimeLeft = Mathf.Max( timeLeftData.ValueAsInt(), 0 );
			}
			var codeData = jsData[SolvatiaServerJsonKey.QuestAnswer.CODE];
			if( codeData != null && codeData.IsInt )
			{
				return ( ServerCheckState ) codeData.ValueAsInt();
			}
		}
		return result;
	}

	// deserialize data file
	public bool parseFromData( int campaignId, JsonData jsData )
	{
		// True only when the entry has an id key; otherwise questionUID becomes 0.
		bool foundId = false;
		// The list is reused, so after a non-null parse it holds exactly one question and after
		// null input it is empty.
		if( questionList != null )
		{
			questionList.Clear();
		}
		else
		{
			questionList = new List<GameQuestion>();
		}

		if ( jsData != null )
		{
			campaignUID = campaignId;
			coord = new GeoCoord();

			var latData = jsData[SolvatiaServerJsonKey.Quest.GeoLat];
			var lngData = jsData[SolvatiaServerJsonKey.Quest.GeoLng];
			// Both keys must exist, or the default coordinate stays; arguments go longitude first,
			// then latitude.
			if( latData != null && lngData != null )
			{
				coord = new GeoCoord( lngData.ValueAsDouble(), latData.ValueAsDouble() );
			}

			var gameQuestion = new GameQuestion ();

			// Without an order key, the earlier order id is kept.
			if (jsData [SolvatiaServerJsonKey.Quest.ORDER] != null)
			{
				_orderID = jsData [SolvatiaServerJsonKey.Quest.ORDER].ValueAsInt ();
			}
			
			if (jsData [SolvatiaServerJsonKey.Quest.ID] != null) 
			{
				foundId = true;
				questionUID = jsData [SolvatiaServerJsonKey.Quest.ID].ValueAsInt ();
			} 
			else 
			{
				questionUID = 0;
			}

			var dataNodes = jsData [SolvatiaServerJsonKey.Quest.MAIN_DATA];
			
			gameQuestion.parseFromString ( dataNodes );

			questionList.Add ( gameQuestion );
		}


		return foundId;
	}

	#region native json serialization
	public JsonData ToNativeInteractiveJson( bool userAnswered )
	{
		JsonData newJsData = new JsonData ();
		
		// With no question, an empty JsonData comes back.
		if( questionList == null || questionList.Count == 0 )
		{
			return newJsData;
		}

		GameQuestion firstQ = questionList [0];

		// Any type other than CommonQA is written as the AR type value.
		newJsData [SolvatiaLocalJsonKey.Question.TYPE] = ( firstQ.m_Type == GameQuestion.QuestType.CommonQA ) ? SolvatiaLocalJsonKey.Question.TYPE_COMMON : SolvatiaLocalJsonKey.Question.TYPE_AR;
		newJsData [SolvatiaLocalJsonKey.Question.ID] = questionUID;
		newJsData [SolvatiaLocalJsonKey.Question.ANSWERED] = userAnswered;
		newJsData [SolvatiaLocalJsonKey.Question.COORD] = new JsonData ();
		newJsData [SolvatiaLocalJsonKey.Question.COORD].SetJsonType (JsonType.Array);
		// The coordinate array holds longitude then latitude.
		newJsData [SolvatiaLocalJsonKey.Question.COORD].Add (coord.lng);
		newJsData [SolvatiaLocalJsonKey.Question.COORD].Add (coord.lat);

		return newJsData;
	}
	#endregion

	/// <summary>
	/// Appends to the caller's list without clearing it, skipping empty links; false only when no
	/// list was ever parsed.
	/// </summary>
	public bool getDownloadList( ref List<string> resList )
	{
		if (questionList == null)
			return false;

		foreach( var eachQuestion in questionList )
		{
			if( eachQuestion.hasImage && !string.IsNullOrEmpty( eachQuestion.imgThumbnail ))
			{
				resList.Add( eachQuestion.imgThumbnail );
			}
			if( eachQuestion.hasVideo && !string.IsNullOrEmpty( eachQuestion.introVideoLink ))
			{
				resList.Add( eachQuestion.introVideoLink );
			}
		}
		return true;
	}
	
	public enum CaptureBallCheckState
	{
		Unknown = 0,
		Succeed = 1,
		Expired = 2,
		QuestLimitExpired = 3,
		Others = 4,
	}

	// sorting support: by order id
	public int CompareTo (GameQuestionSet other)
	{
		// Ascending by order id: for example, 3 against 5 gives -2, so order 3 comes first.
		return _orderID - other._orderID;
	}

	/// <summary>
	/// Reads the literal "code" key and casts it, so 1 gives Succeed; with no code the state is
	/// Unknown.
	/// </summary>
	public static CaptureBallCheckState ParseCaptureBallAnswer( string jsContent )
	{
		CaptureBallCheckState state = CaptureBallCheckState.Unknown;
		JsonData jsData = JsonMapper.ToObject (jsContent);
		if (jsData != null && jsData["code"] != null) 
		{
			state = ( CaptureBallCheckState )jsData["code"].ValueAsInt();
		}

		return state;
	}
}

#endregion
