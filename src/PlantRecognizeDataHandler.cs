/*
 * Builds encrypted request strings for a plant recognition service and checks its answers.
 * checkServerAuthority stores the key from a first response. consrtuctRequestCommandString
 * encrypts the id, random string and user into a {"result": ...} JSON wrapper. getServiceState
 * then parses the service reply and compares its random_str with the stored key. It checks the
 * signature through SolvatiaSecure, overriding the reported state with KeyUnpair or
 * SignVerifyFailed when a local check fails.
 */
using System;
using UnityEngine;

using LitJson;

public class PlantRecognizeDataHandler
{
    /// <summary>
    /// Codes up to 7 come from the server's "code" field; 101 and 102 are only ever set locally by
    /// getServiceState.
    /// </summary>
    public enum ServiceState
    {
        Unknown         = 0,         // inital value
        Valid           = 1,         // Service valid 
        NotAvailable    = 2,         // Service not available
        Banned          = 3,         // Banned by manual
        ExceedLimit     = 4,         // Exceed limitation
        IdNotExist      = 5,         // Scholl Id is not exist
        Expired         = 6,         // Service Expired 
        IllegalRequest  = 7,         // Illegal Request 
        SignVerifyFailed = 101,       // Verify Sign Message Failed 
        KeyUnpair       = 102,        // key is not same
    };

    /// <summary>
    /// Parsed service reply; a field missing or of the wrong JSON type stays at its default
    /// (Unknown or null).
    /// </summary>
    public class VerifyResult
    {
        public ServiceState m_ServiceState;
        public string m_TimeString;
        public string m_RandomStr;
        public string m_Sign;
    };

    protected SolvatiaSecure m_ServerSecure;

    protected string m_CurrentKey;

    // If this key is not correct,please Generator new key-pair by SolvatiaSecure.Class or OpenSSL tools
    protected string m_LocalEncrpyString = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0whRRs4AGsJIwxLMtOhHdGIYt7ivBURM3w/mYxgaOTlWgGqT7f50p6ATas6bH5JFuYKVKO6kD2R0fpzPd1WRyJ3XKWYtpQkSdBTygAREq0qKRpLc43AAQtcwV+0r0bO8Oj11EItcMCkFgZM7BAL16MW9iJ5MOgWiiIGnLZVrvnVEbKtXcw4jFKgXGNB8wN7bqPd7qM7bVvjzwMr3xBTasd86cCNm7ZPT78GVshMcWV5sxnVIaQ/mcgXUk1TVxnRSv31uid/6w9dLreGirowQwvFN9ATYYrQaqxLJRTlTHxjZANdcTJmY38tE4BTTSG/V8FItP0mSB1iLer8whAwAmQIDAQAB";

    public PlantRecognizeDataHandler()
    {
        // Every encrypt and verify call in this class goes through this one SolvatiaSecure built
        // from the stored string.
        m_ServerSecure = new SolvatiaSecure(m_LocalEncrpyString);
    }

    public string checkServerAuthority(string content)
    {
        string key = null;
        JsonData data = JsonMapper.ToObject(content);
        if (data != null)
        {
            JsonData keyData = data["key"];
            if(keyData != null && keyData.IsString)
            {
                key = keyData.ValueAsString();
            }
        }

        // Stored even when null, so a reply without "key" clears any earlier key used by
        // getServiceState.
        m_CurrentKey = key;

        return key;
    }

    public string consrtuctRequestCommandString(int schoolID, string randomKey, string userID)
    {
        JsonData jsonGroup = new JsonData();
        jsonGroup["id"] = schoolID;
        jsonGroup["random_str"] = randomKey;
        jsonGroup["user"] = userID;
        // The plain JSON is encrypted first, and the cipher text then becomes a string value,
        // giving {"result":"<cipher>"}.
        string json = m_ServerSecure.EncrpytForClientData(JsonMapper.ToJson(jsonGroup));
        return wrapRequestToJsonString("result", json);
    }

    public VerifyResult getServiceState(string content)
    {
        VerifyResult result = new VerifyResult();

        JsonData data = JsonMapper.ToObject(content);
        if (data != null)
        {
            JsonData stateData = data["code"];
            if (stateData != null && stateData.IsInt)
            {
                result.m_ServiceState = (ServiceState)stateData.ValueAsInt();
            }
            JsonData timeData = data["time"];
            if (timeData != null && timeData.IsString)
            {
                result.m_TimeString = timeData.ValueAsString();
            }
            JsonData keyData = data["random_str"];
            if (keyData != null && keyData.IsString)
            {
                result.m_RandomStr = keyData.ValueAsString();
            }
            JsonData signData = data["sign"];
            if (signData != null && signData.IsString)
            {
                result.m_Sign = signData.ValueAsString();
            }
        }

        // A reply without random_str skips this comparison; a present but different one is marked
        // KeyUnpair.
        if(!string.IsNullOrEmpty(result.m_RandomStr) && result.m_RandomStr.CompareTo(m_CurrentKey) != 0)
        {
            result.m_ServiceState = ServiceState.KeyUnpair;
        }

        //local verify
        if(string.IsNullOrEmpty(result.m_Sign))
        {
            result.m_ServiceState = ServiceState.SignVerifyFailed;
        }
        else if(result.m_ServiceState == ServiceState.Valid)
        {
            // Signed text is built in fixed order, e.g. code 1, random_str "ab", time "t" gives
            // "code=1&random_str=ab&time=t".
            bool isVerify = m_ServerSecure.verifyString(result.m_Sign, "code=" + (int)result.m_ServiceState + 
                                                        "&random_str=" + result.m_RandomStr + 
                                                         "&time=" + result.m_TimeString,true);
            if (!isVerify)
            {
                result.m_ServiceState = ServiceState.SignVerifyFailed;
            }
        }

        return result;
    }

    private string wrapRequestToJsonString(string key ,string content)
    {
        JsonData data = new JsonData();
        data[key] = content;
        return JsonMapper.ToJson(data);
    }

}
