/*
 * Fills an existing SchoolInfo from a JSON object by way of JsonUtility and marks it valid.
 */
using System;
using UnityEngine;

public class SchoolInfoUtils
{
	[System.Serializable]
	private class SchoolInfoJson
	{
		public string name;
        public string splash;
		public string dat_file;
		public string xml_file;
		public string logo;
	}

	public static bool ParseFromJsonString(string dataStr, ref SchoolInfo m_SchoolInfo)
	{
		SchoolInfoJson parseJson = JsonUtility.FromJson<SchoolInfoJson>(dataStr);
		if(null != parseJson)
		{
			// Any parsed object counts as success, so missing keys still clear the error flag and
			// leave those strings null.
			m_SchoolInfo.isError = false;
			m_SchoolInfo.name = parseJson.name;
            m_SchoolInfo.splash = parseJson.splash;
			m_SchoolInfo.datFile = parseJson.dat_file;
			m_SchoolInfo.xmlFile = parseJson.xml_file;
			m_SchoolInfo.logoFile = parseJson.logo;
			return true;
		}
		return false;
	}
}
