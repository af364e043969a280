/*
 * Holds one school's name and four file or image references, with an error flag that reads true
 * until a parser sets it false. Clear puts the flag back to true and blanks every string.
 */
using UnityEngine;

public class SchoolInfo
{
    private string m_Name;
    private string m_Splash;
    private string m_DatFile;
    private string m_XmlFile;
    private string m_LogoFile;

    /// <summary>
    /// True by default, so an instance never filled by SchoolInfoUtils reports failure.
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

    public string splash
    {
        get
        {
            return m_Splash;
        }
        set
        {
            m_Splash = value;
        }
    }

    public string datFile
    {
        get
        {
            return m_DatFile;
        }
        set
        {
            m_DatFile = value;
        }
    }

    public string xmlFile
    {
        get
        {
            return m_XmlFile;
        }
        set
        {
            m_XmlFile = value;
        }
    }

	public string logoFile
    {
        get
        {
            return m_LogoFile;
        }
        set
        {
            m_LogoFile = value;
        }
    }

    public void Clear ()
    {
        m_IsError = true;
        // The strings start as null, but Clear leaves them empty, so a reset instance and a
        // never-filled one differ under a null check.
        m_Name = string.Empty;
        m_Splash = string.Empty;
        m_DatFile = string.Empty;
        m_XmlFile = string.Empty;
        m_LogoFile = string.Empty;
    }
}
