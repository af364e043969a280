/*
 * On Start, writes the localized string for each configured Locs key into its Text, skipping
 * entries with no Text assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalization : MonoBehaviour {

    /// <summary>
    /// Serializable so the Text/key pairs can be filled in the inspector.
    /// </summary>
    [System.Serializable]
    public struct LocText
    {
        public Text m_Text;
        public Locs m_Localization;
    }

    public LocText[] m_Texts;

	// Use this for initialization
	void Start () {
	    if (m_Texts != null)
        {
            for (int i = 0; i < m_Texts.Length; i++)
            {
                if (m_Texts[i].m_Text != null)
                {
                    m_Texts[i].m_Text.text = Localization.Instance.L(m_Texts[i].m_Localization);
                }
            }
        }
	}
}
