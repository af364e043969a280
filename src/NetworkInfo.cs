/*
 * Data holders for barrage entries. BarrageInfo keeps the video name, an error flag and a list of
 * items. The two Serializable classes mirror the JSON shape for JsonUtility, with the root class
 * wrapping the entries in a field named array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BarrageInfo
{
    public class BarrageInfoItem
    {

        private string m_Id;
        private string m_Time;
        private string m_Text;
        private long m_Uid;
        private string m_UserName;
        public string id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public string time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public long uid
        {
            get { return m_Uid; }
            set { m_Uid = value; }
        }

        public string username
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

    }

    /// <summary>
    /// Starts as true, and Clear sets it back to true, so a BarrageInfo counts as failed until a
    /// caller marks it otherwise.
    /// </summary>
    private bool m_IsError = true;
    private string m_VideoName = string.Empty;
    public bool isError
    {
        get { return m_IsError; }
        set { m_IsError = value; }
    }

    public string videoName
    {
        get { return m_VideoName; }
        set { m_VideoName = value; }
    }

    List<BarrageInfoItem> m_Items = new List<BarrageInfoItem>();

    /// <summary>
    /// Returns the same list instance every time, so changes made by callers show up here and Clear
    /// empties it for them too.
    /// </summary>
    public List<BarrageInfoItem> items
    {
        get { return m_Items;}
    }

    public void Clear()
    {
        m_IsError = true;
        m_VideoName = string.Empty;
        items.Clear();
    }
}

[Serializable]
internal class BarrageInfoJson
{
    public string id;
    public string time;
    public string text;
    public long uid;
    public string username;
}

[Serializable]
internal class BarrageInfoJsonRoot
{
    public BarrageInfoJson[] array;
}
