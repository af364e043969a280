/*
 * Reacts to UI game events by name: a login-conflict event shows a notification and, once it
 * finishes, loads the login scene; every other event string is ignored.
 */
using UnityEngine;
using DoozyUI;
using UnityEngine.Events;

public class DoozyUINetwork : MonoBehaviour
{ 
    public void onUIGameEvent(string info)
    {
        switch(info)
        {
            case "OnLoginConflict":
                UIManager.ShowNotification("StickmenNotification", -1, false, string.Empty, // header
                                                       "检测到多个设备在线\n当前账号将登出", OnNotifyFinish);
                break;
            default:
                break;
        }
    }

    private void OnNotifyFinish()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(GlobalSettings.UNITY_LOGIN_SCENE);
    }
}
