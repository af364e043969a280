/*
 * Holds the parsed scan list: a flat collection of items, each carrying an id and five strings,
 * plus an error flag. The flag starts true, and Clear resets it to true while emptying the list. A
 * caller can treat the list as usable only after a parser such as
 * ScanInfoUtils.ParseFromJsonString sets the flag false and refills the list in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScanInfo
{
    public class ScanInfoItem
    {
        int m_Id;
        string m_Name;
        string m_VideoFile;
        string m_ARName;
        string m_Thumb;
        string m_ScanThumb;
        
        public int id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        public string name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public string videoFile
        {
            get
            {
                return m_VideoFile;
            }
            set
            {
                m_VideoFile = value;
            }
        }

        public string arName
        {
            get
            {
                return m_ARName;
            }
            set
            {
                m_ARName = value;
            }
        }

        public string thumb
        {
            get
            {
                return m_Thumb;
            }
            set
            {
                m_Thumb = value;
            }
        }

        public string scanThumb
        {
            get
            {
                return m_ScanThumb;
            }
            set
            {
                m_ScanThumb = value;
            }
        }
    }

    /// <summary>
    /// Defaults to true, so a fresh instance that was never parsed reads as failed.
    /// </summary>
    private bool m_IsError = true;
    public bool isError
    {
        get
        {
            return m_IsError;
        }
        
        set
        {
            m_IsError = value;
        }
    }
    
    private List<ScanInfoItem> m_Items = new List<ScanInfoItem>();
    /// <summary>
    /// This read-only property exposes the one list, so callers clear it and add to it rather than
    /// replace it.
    /// </summary>
    public List<ScanInfoItem> items
    {
        get
        {
            return m_Items;
        }
    }
    
    public void Clear ()
    {
        m_IsError = true;
        m_Items.Clear();
    }
}
