/*
 * Turns a JSON string into ScanInfo items through Unity's JsonUtility, which cannot read a bare
 * top-level array, so the text must be an object whose array key lists the entries.
 */
using System;
using UnityEngine;

public class ScanInfoUtils
{
	[System.Serializable]
	private class ScanInfoJson
	{
		/// <summary>
		/// JsonUtility matches these field names to JSON keys exactly, and absent keys stay 0 or
		/// null.
		/// </summary>
		public int id;
		public string name;
		public string video_file;
		public string ar_name;
		public string thumb;
        public string scan_thumb;
	}


	[System.Serializable]
	private class ScanInfoJsonRoot
	{
		public ScanInfoJson[] array;
	}

	public static bool ParseFromJsonString(string dataStr, ref ScanInfo m_ScanInfo)
	{
		ScanInfoJsonRoot parseJson = JsonUtility.FromJson<ScanInfoJsonRoot>(dataStr);
		if(null != parseJson && null != parseJson.array)
		{
			m_ScanInfo.isError = false;
			m_ScanInfo.items.Clear();
			for(int i = 0; i < parseJson.array.Length; ++i)
			{
				ScanInfo.ScanInfoItem item = new ScanInfo.ScanInfoItem();
				item.id = parseJson.array[i].id;
				item.name = parseJson.array[i].name;
				item.videoFile = parseJson.array[i].video_file;
				item.arName = parseJson.array[i].ar_name;
				item.thumb = parseJson.array[i].thumb;
                item.scanThumb = parseJson.array[i].scan_thumb;

                m_ScanInfo.items.Add(item);
			}
			return true;
		}
		// On false, the target keeps its old items and flag.
		return false;
	}
}
