/*
 * Keeps a per-user map from campaign id to campaign code and stores it as JSON in userCache.bin,
 * inside a folder named from the school and user ids. tryLoadUserCache sets the current ids and
 * merges in any saved codes; addCampaignCode and saveUserCache then work on those ids.
 * clearUserCache marks both ids invalid, so later adds and saves are skipped. Loading and saving
 * pass the same encryption flag to CaltatiaFileIO.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using LitJson;
using System.Collections.Generic;

public class UserLocalCache {

    private static bool USE_ENCRYPED_DATA = true;

    private static string LocalUserCacheFileName = "userCache.bin";

    public int user_id {
        get;
        private set;
    }

    public int school_id {
        get;
        private set;
    }

    private Dictionary<int, string> m_CampaignCodeCache = new Dictionary<int, string>();

    /// <summary>
    /// Set by clearUserCache. Before any load the ids are 0, not -1, so the guards below don't
    /// block them.
    /// </summary>
    private int INVALID_ID = -1;

    public bool tryGetCampaginCode(int cpnID, out string code)
    {
        return m_CampaignCodeCache.TryGetValue (cpnID, out code);
    }

    /// <summary>
    /// For school 7 and user 42, this is the users data folder followed by "S7U42".
    /// </summary>
    private string constructUserFileFolder() {
        return GlobalSettings.GetUsersDataFolder() + "S" + school_id + "U" + user_id;
    }

    /// <summary>
    /// The ids are set even when this returns false, so codes added afterwards are saved to this
    /// user's folder. It returns true only if the file exists and parses with uid and sid present.
    /// </summary>
    public bool tryLoadUserCache(int uid, int sid)
    {
        user_id = uid;
        school_id = sid;
        string folder = constructUserFileFolder ();
        if (!Directory.Exists(folder)) {
            return false;
        }

        string filename = folder + GlobalSettings.SEP + LocalUserCacheFileName;

        if (File.Exists(filename))  {
            string content = CaltatiaFileIO.loadTextFile(filename, USE_ENCRYPED_DATA);
            return parseJsonData(content);
        }

        return false;
    }

    public void addCampaignCode(int cpnID, string code)
    {
        if (user_id == INVALID_ID || school_id == INVALID_ID)
        {
            return;
        }

        // Overwrites any earlier code for the same campaign. Nothing reaches disk until
        // saveUserCache.
        m_CampaignCodeCache [cpnID] = code;
    }

    /// <summary>
    /// Deletes the old file and replaces it with the full current map.
    /// </summary>
    public void saveUserCache()
    {
        if (user_id == INVALID_ID || school_id == INVALID_ID)
        {
            return;
        }

        string folder = constructUserFileFolder ();
        if (!Directory.Exists(folder)) {
            Directory.CreateDirectory (folder);
        }

        string filename = folder + GlobalSettings.SEP + LocalUserCacheFileName;

        if (File.Exists(filename))  {
            File.Delete(filename);
        }

        string content = serializeDataToJson();
        CaltatiaFileIO.saveTextFile(filename, content, USE_ENCRYPED_DATA);
    }

    /// <summary>
    /// Writes keys and values as two parallel arrays from one pass over the dictionary, so their
    /// indices match. {5:"abc"} becomes "cpn":[5] and "cpn_code":["abc"].
    /// </summary>
    private string serializeDataToJson()
    {
        JsonData rootData = new JsonData();

        rootData ["uid"] = user_id;

        rootData ["sid"] = school_id;

        JsonData cpnList = new JsonData ();
        cpnList.SetJsonType (JsonType.Array);

        JsonData cpnCodeList = new JsonData ();
        cpnCodeList.SetJsonType (JsonType.Array);

        foreach (KeyValuePair<int, string> kv in m_CampaignCodeCache) {
            cpnList.Add (kv.Key);
            cpnCodeList.Add (kv.Value);
        }

        rootData ["cpn"] = cpnList;
        rootData ["cpn_code"] = cpnCodeList;

        return rootData.ToJson();
    }

    /// <summary>
    /// Codes are paired by index and merged into the existing map without clearing it. The stored
    /// uid and sid are only checked for presence, not copied into the properties.
    /// </summary>
    private bool parseJsonData(string content)
    {
        JsonData rootData = JsonMapper.ToObject(content);
        if (rootData != null) {
            JsonData uid = rootData ["uid"];
            JsonData sid = rootData ["sid"];

            if (uid != null 
                && sid != null) {

                JsonData cpnList = rootData["cpn"];
                JsonData cpnCodeList = rootData["cpn_code"];

                if (cpnList != null && cpnCodeList != null) {
                    IList<JsonData> cpns = cpnList.ValueAsArray();
                    IList<JsonData> codes = cpnCodeList.ValueAsArray();

                    for (int i = 0; i < cpns.Count; i++) {
                        m_CampaignCodeCache [cpns[i].ValueAsInt()] = codes [i].ValueAsString ();
                    }
                }

                return true;
            }
        }
        return false;
    }

    public void clearUserCache()
    {
        m_CampaignCodeCache.Clear ();
        user_id = school_id = INVALID_ID;
    }
}
