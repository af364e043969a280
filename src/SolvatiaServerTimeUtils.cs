using System;
using System.Globalization;
using UnityEngine;
using LitJson;

/// <summary>
/// 
/// we has three time format to handle and exchange between server/user/code
/// 
/// 1. SolvatiaServerTimeFormat: "2013-12-01T23:59:59.000000". used for sending/receiving datetime data.
/// 2. Local Time Display Format: "12/01 23:59"
/// 3. Unix Timestamp format: unix timestamp in seconds
/// 
/// the code will handle data package and format string update
/// 
/// </summary>
public static class SolvatiaServerTimeUtils
{
	/// <summary>
	/// Example: "2013-12-01T23:59:59.000000" parses with this format; "2013-12-01T23:59:59" needs
	/// the no-fraction format.
	/// </summary>
	private const string SolvatiaServerTimeFormat = "yyyy-MM-ddTHH:mm:ss.ffffff";
	private const string SolvatiaServerTimeFormat_NOMILLI = "yyyy-MM-ddTHH:mm:ss";
	private const string SolvatiaLocalTimeFormat = "MM/dd HH:mm";

	public static string ToSolvatiaServerTimeString (this DateTime t)
	{
		return t.ToString (SolvatiaServerTimeFormat);
	}

	public static string ToSolvatiaLocalTimeString (this DateTime t)
	{
		return t.ToString (SolvatiaLocalTimeFormat);
	}

	public static long ConvertToUnixFormatTimeStamp (this DateTime t)
	{
		// Both times are taken to UTC first, so a daylight-saving offset at t counts.
		return (long)(t.ToUniversalTime () - UnixSartTime.ToUniversalTime ()).TotalSeconds;
	}

	public static DateTime FromServerTimeString (string timeString)
	{
		DateTime dt = DateTime.MinValue;
		// Tries the fractional-seconds form first, then the form without it; if both fail the
		// result is DateTime.MinValue.
		if (!DateTime.TryParseExact (timeString, SolvatiaServerTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt))
			DateTime.TryParseExact (timeString, SolvatiaServerTimeFormat_NOMILLI, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt);
		return dt;
	}

	public static DateTime FromServerTimeJson (JsonData jsTimeString)
	{
		DateTime dt = DateTime.MinValue;
		if (jsTimeString != null)
			dt = FromServerTimeString (jsTimeString.ValueAsString());
		return dt;
	}

	public static string ConvertToChineseTime (int timeSeconds)
	{
		// A negative value is clamped to 0.
		if (timeSeconds < 0)
			timeSeconds = 0;
		// Example: 3725 gives 1 h, 2 min, 5 s; zero parts are left out, so 0 returns an empty
		// string.
		long hours = timeSeconds / 3600;
		long minutes = timeSeconds / 60 - hours * 60;
		long seconds = timeSeconds % 60;
		
		string whole = string.Empty;
		if (hours > 0)
			whole = hours + "小时";
		if (minutes > 0)
			whole = whole + minutes + "分钟";
		if (seconds > 0)
			whole = whole + seconds + "秒";
		return whole;
	}

	public static string ConvertToDisplayTime (int timeSeconds)
	{
		if (timeSeconds < 0)
			timeSeconds = 0;
		// Example: 3725 gives "01:02:05", and 125 gives "02:05".
		long hours = timeSeconds / 3600;
		long minutes = timeSeconds / 60 - hours * 60;
		long seconds = timeSeconds % 60;

		string whole;
		if (hours > 0)
			whole = string.Format ("{0:D2}:{1:D2}:{2:D2}", (int)hours, (int)minutes, (int)seconds);
		else
			whole = string.Format ("{0:D2}:{1:D2}", (int)minutes, (int)seconds);
		return whole;
	}

	/// <summary>
	/// Computed once when the class loads, so a later change of time zone is not picked up.
	/// </summary>
	private static DateTime UnixSartTime = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
}
