using System;
using UnityEngine;

/// <summary>
/// Forwards UI flow actions to the QAGame instance.
/// </summary>
public class QAGameManager : MonoBehaviour
{
    public QAGame m_Game; 

    void Awake()
    {
    }
    /************************** QA Flow Action Handle **************************/
    public void triggerGame()
    {
        m_Game.triggerGame();
    }
    /*************************** QA Flow Action ********************************/
}
