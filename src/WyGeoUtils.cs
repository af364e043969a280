using UnityEngine;
using System.Globalization;

using LitJson;

[System.Serializable]
public struct GeoCoord
{
	public static readonly char sperator = ',';
	public double lat;
	public double lng;
	
	/// <summary>
	/// Arguments come longitude first, the reverse of the field order.
	/// </summary>
	public GeoCoord(double lngitude, double latitude)
	{
		this.lat = latitude;
		this.lng = lngitude;
	}

	public bool isValidCoord()
	{
		return this.lat >= -90.0 && this.lat <= 90.0 && this.lng >= -180.0 && this.lng <= 180.0;
	}

	public static GeoCoord ParseCoord(string coordString)
	{
		GeoCoord gc = new GeoCoord();
		if (!string.IsNullOrEmpty(coordString))
		{
			// Expected form "lng,lat"; anything past the second part is ignored.
			string[] splits = coordString.Split(sperator);
			if (splits.Length > 1)
			{
				// A failed parse may leave lng set and lat at 0; a string with no comma gives
				// (0,0) with no warning.
				if(double.TryParse(splits[0], NumberStyles.Float, CultureInfo.InvariantCulture, out gc.lng)
				   && double.TryParse(splits[1], NumberStyles.Float, CultureInfo.InvariantCulture, out gc.lat))
				{}
				else
				{
					Debug.LogWarning("Coord String Parse Error:" + coordString);
				}
			}
		}
		return gc;
	}

	public bool setValueByJson(JsonData jdLat, JsonData jdLng)
	{
		if (jdLat != null && jdLng != null)
		{
			if (jdLat.IsString && jdLng.IsString)
			{
				// Like ParseCoord, this parses with the invariant culture, and lat may be set even
				// when lng fails.
				return double.TryParse(jdLat.ValueAsString(), NumberStyles.Float, CultureInfo.InvariantCulture, out this.lat) 
					&& double.TryParse(jdLng.ValueAsString(), NumberStyles.Float, CultureInfo.InvariantCulture, out this.lng);
			}
			else if(jdLat.IsDouble && jdLng.IsDouble)
			{
				this.lat = jdLat.ValueAsDouble();
				this.lng = jdLng.ValueAsDouble();
				return true;
			}
		}
		return false;
	}

	public override string ToString ()
	{
		// Writes the same "lng,lat" order, and the same invariant culture, that ParseCoord reads.
		return lng.ToString(CultureInfo.InvariantCulture) + sperator + lat.ToString(CultureInfo.InvariantCulture);
	}
}

public static class WyGeoUtils
{
	public static readonly bool GeoStringCheck = true;
	public static readonly float UserGeoUpdateDuration = 3.0f; // 0 means none update

	//Direction of Map Move
	public enum Direction
	{
		None = 0,
		North = 1,
		East = 2,
		West = 3,
		South = 4,
	}

	public static readonly bool UseLocalMapTile = true;

	public static readonly int[] BaiduMapLevelIndex = new int[] { 21, 20, 19, 18, 17, };
	/// <summary>
	/// Holds one bound more than BaiduMapLevelIndex: range i is [Range[i], Range[i+1]], so 100
	/// gives level 19.
	/// </summary>
	public static readonly int[] BaiduMapLevelRange = new int[] { 0, 85, 155, 305, 605, 1005, int.MaxValue};
	
	public static int getBaiduMapLevel(float viewDistance)
	{
		int i = 0;
		for (; i < WyGeoUtils.BaiduMapLevelIndex.Length; i++)
		{
			// Shared bounds are inclusive on both sides, so 85 matches the first range.
			if(viewDistance >= BaiduMapLevelRange[i] & viewDistance <= BaiduMapLevelRange[i+1])
			{
				break;
			}
		}
		// Negative distances, or distances past 1005, leave i equal to the array length, and get
		// the last level.
		return BaiduMapLevelIndex[Mathf.Min(i, BaiduMapLevelIndex.Length - 1)];
	}
}
