/*
 * Chooses one block of localized text per device at startup and serves its lines by index. Awake
 * registers the component as the static instance and picks the first entry matching the system
 * language, or else the first entry marked default. It then splits that entry on newline
 * characters, and L returns the line whose position equals the enum value.
 */
using System;
using UnityEngine;

public class Localization : MonoBehaviour
{
    [Serializable]
    public struct LocText
    {
        public SystemLanguage m_Language;
        public bool m_Default;
        [TextArea(10, 999)]
        public string m_Localization;

        public string[] Parse()
        {
            return m_Localization.Split(new string[]{"\n"}, StringSplitOptions.None);
        }
    }

    private static Localization _Instance;

    public static Localization Instance
    {
        get
        {
            return _Instance;
        }
    }
    
    public LocText[] m_Texts;
    private string[] m_LocTexts;

    void Awake()
    {
        _Instance = this;

        if (m_Texts == null)
        {
            return;
        }

        // Both indices keep their first hit, so later duplicates for the same language or default
        // flag are ignored.
        int found = -1;
        int defIndex = -1;
        for (int i = 0; i < m_Texts.Length; ++i)
        {
            if (found == -1)
            {
                if (m_Texts[i].m_Language == Application.systemLanguage)
                {
                    found = i;
                }
            }
            if (defIndex == -1)
            {
                if (m_Texts[i].m_Default)
                {
                    defIndex = i;
                }
            }
        }
        
        if (found >= 0)
        {
            m_LocTexts = m_Texts[found].Parse();
        }
        else if (defIndex >= 0)
        {
            m_LocTexts = m_Texts[defIndex].Parse();
        }
        else
        {
            m_LocTexts = null;
        }
    }

    public string L(Locs id)
    {
        // Returns empty when no text was chosen or the index falls outside the lines; for the text
        // Play, newline, Quit, id 1 gives Quit and id 2 gives empty.
        if (m_LocTexts == null || id < 0 || (int)id >= m_LocTexts.Length)
        {
            return string.Empty;
        }

        return m_LocTexts[(int) id];
    }
}
