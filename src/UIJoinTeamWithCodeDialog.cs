/*
 * Runs a page that asks for a team join code. OpenJoinDialog fills in the team name, clears the
 * field, stores the callback and shows the page. CheckInputAndCloseDialog sends a non-empty code
 * to that callback and hides the page. An empty code raises NeedTeamCode and leaves the page open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIJoinTeamWithCodeDialog : MonoBehaviour 
{
    public GameObject m_JoinTeamPage;
    public Text m_TeamName;

    public InputField m_InputFieldTeamJoinCode;

    private JoinTeamCodeCallback m_JoinCB;
    public delegate void JoinTeamCodeCallback(string code);

    #region UI
    public void OpenJoinDialog(string teamName, JoinTeamCodeCallback cb)
    {
        m_TeamName.text = teamName;

        m_InputFieldTeamJoinCode.text = string.Empty;

        m_JoinCB = cb;
        m_JoinTeamPage.SetActive(true);
    }

    public void CheckInputAndCloseDialog()
    {
        // Only zero length counts as empty. The text is passed as typed, so spaces alone go to the
        // callback.
        if(m_InputFieldTeamJoinCode.text.Length == 0)
        {
            DoozyUI.UIManager.SendGameEvent("NeedTeamCode");
        }
        else
        {
            m_JoinCB(m_InputFieldTeamJoinCode.text);
            m_JoinTeamPage.SetActive(false);
        }
    }

    /// <summary>
    /// Hides and blanks the page but keeps the stored callback.
    /// </summary>
    public void ResetState()
    {
        m_JoinTeamPage.SetActive(false);
        m_InputFieldTeamJoinCode.text = string.Empty;
        m_TeamName.text = string.Empty;
    }
    #endregion
}
