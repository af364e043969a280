/*
 * Checks the create-team form and passes the team name, member limit and code to UITeamManager.
 * Each failed check sends its own game event and stops. The checks run in this order: missing
 * name, missing limit, limit not an integer, limit outside 1 to 99, then a code of 1 to 5
 * characters.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class UITeamCreatManager : MonoBehaviour
{
    [Header("UI Create Team")]
    public InputField m_TeamName;
    public InputField m_MaxMember;
    public InputField m_TeamCode;

    [Header("Parent Manager")]
    public UITeamManager m_TeamManager;

    #region UI
    /// <summary>
    /// Clears all three fields and does nothing else.
    /// </summary>
    public void clearContent()
    {
        m_TeamCode.text = string.Empty;
        m_MaxMember.text = string.Empty;
        m_TeamName.text = string.Empty;
    }

    public void onRequestCreateTeam() 
    {
        if(string.IsNullOrEmpty(m_TeamName.text))
        {
            DoozyUI.UIManager.SendGameEvent("TeamCreateError_NoName");
        }
        else if(string.IsNullOrEmpty(m_MaxMember.text))
        {
            DoozyUI.UIManager.SendGameEvent("TeamCreateError_NoMemberLimit");
        }
        else
        {
            int memberLimit = 0;
            if(false == int.TryParse(m_MaxMember.text, out memberLimit))
            {
                DoozyUI.UIManager.SendGameEvent("TeamCreateError_ErrorMemberLimitFormat");
            }
            else if(memberLimit <= 0 || memberLimit >= 100)
            {
                DoozyUI.UIManager.SendGameEvent("TeamCreateError_ErrorMemberLimitNumber");
            }
            else
            {
                // An empty code passes, so a team can be created without one. A non-empty code
                // needs at least six characters: "abc" fails and "abcdef" passes.
                if(m_TeamCode.text.Length < 6 && m_TeamCode.text.Length >0)
                {
                    DoozyUI.UIManager.SendGameEvent("TeamCreateError_ErrorCodeFormat");
                    return;
                }

                m_TeamManager.onRequestCreateTeam(
                    m_TeamName.text,
                    memberLimit,
                    m_TeamCode.text
                    );
            }
        }
    }
    #endregion
}
