// Stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAAccount; global namespace):
// nothing is sent; each call is printed through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each call becomes one Debug.Log line starting "analytics:", where the TalkingData SDK would
/// report the call to its service.
/// </summary>
public static class TalkingDataGA {
    public static void OnStart(string appId, string channelId) { Debug.Log("analytics: start " + appId + " " + channelId); }

    public static void OnEvent(string actionId, Dictionary<string, object> parameters) {
        Dictionary<string, object> data = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        Debug.Log("analytics: " + actionId + " {" + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)) + "}");
    }
}

public class TDGAAccount {
    string m_AccountId;

    public static TDGAAccount SetAccount(string accountId) {
        Debug.Log("analytics: account " + accountId);
        return new TDGAAccount { m_AccountId = accountId };
    }

    public void SetGameServer(string gameServer) {
        Debug.Log("analytics: account " + m_AccountId + " game server " + gameServer);
    }
}
