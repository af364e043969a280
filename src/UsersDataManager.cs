/*
 * Keeps a map of known users by id, tracks which one is logged in, and persists the map to
 * UserLists.bin with BinaryFormatter. loadFromCache replaces the map from disk, and
 * constructCurrentUserDataInfo picks or creates the logged-in entry and asks StickmenNetwork to
 * refresh it. parseDataFromJsonString merges a server user list into the map and saves it.
 * UserDataCollection exposes the same dictionary instance, not a copy.
 */
using System;

using System.Collections.Generic;

using LitJson;

using System.IO;
using UnityEngine;

using System.Runtime.Serialization.Formatters.Binary;

public class UsersDataManager {

    private static readonly string DebugCacheFile = "Debug_UserLists";

    private static readonly string LocalCacheFile = "UserLists.bin";

    public UserDataInfo loginedUser {
        get;
        private set;
    }

    /// <summary>
    /// loadFromCache replaces this with a new dictionary, so references taken earlier through
    /// UserDataCollection point to the old one.
    /// </summary>
    protected Dictionary<int, UserDataInfo> mUserDataMap = new Dictionary<int, UserDataInfo>();

    public Dictionary<int, UserDataInfo> UserDataCollection {
        get {
            return mUserDataMap;
        }
    }

    /// <summary>
    /// Constructs the current user data info.
    /// NOTICE: Must make sure school_id != null first.
    /// </summary>
    public bool constructCurrentUserDataInfo (int userId, int schoolId, string nickname, string school, string portraitFile, CustomKeyValue custom)
    {
        // Non-positive ids are rejected with false. An existing entry is reused, and only its
        // customKeyValue is replaced. The given school, name and portrait are applied only when a
        // new entry is created, where an empty name becomes "ID:" plus the id.
        if (userId <= 0 || schoolId <= 0) {
            return false;
        }

        if (string.IsNullOrEmpty (nickname)) {
            nickname = "ID:" + userId;
        }

        if (mUserDataMap.ContainsKey(userId)) {
            loginedUser = mUserDataMap [userId];
            loginedUser.customKeyValue = custom;

            checkLocalUserInfoUpdate ();
        } else {
            loginedUser = UserDataInfo.CreateCurrentUserDataInfo (userId, schoolId, 
                nickname, school, portraitFile, custom);
            mUserDataMap.Add (userId, loginedUser);
        }

        checkLocalUserInfoUpdate ();

        return true;
    }

    /// <summary>
    /// Sends an info update request for the logged-in user with no callback; does nothing when no
    /// one is logged in.
    /// </summary>
    private void checkLocalUserInfoUpdate() {
        if (loginedUser != null) {
            StickmenNetwork.Instance.OnUpdateUserInfo (loginedUser, null);
        }
    }

    /// <summary>
    /// The user stays in the map; only its cached sprite is released.
    /// </summary>
    public void onUserLogOut ()
    {
        if (loginedUser != null) {
            loginedUser.unloadImage ();
        }
        loginedUser = null;
    }

    /// <summary>
    /// The map is cleared first, so a missing or unreadable file leaves it empty. Read errors are
    /// logged, and the stream is closed in every case.
    /// </summary>
    public void loadFromCache ()
    {
        mUserDataMap.Clear ();

        string filename = GlobalSettings.GetUsersDataFolder () + LocalCacheFile;
        if (File.Exists (filename)) {
            FileStream fs = File.Open (filename, FileMode.Open);
            try {
                BinaryFormatter bf = new BinaryFormatter ();
                mUserDataMap = (Dictionary<int, UserDataInfo>)bf.Deserialize (fs);
            } catch (Exception e) {
                Debug.LogWarning ("Read Error:" + e.Message + " From file:" + filename);
            } finally {
                fs.Close ();
            }
        }

    }

    /// <summary>
    /// Deletes the old file before writing; failures are only logged.
    /// </summary>
    public void saveCache ()
    {
        string filename = GlobalSettings.GetUsersDataFolder () + LocalCacheFile;

        try {
            BinaryFormatter bf = new BinaryFormatter ();
            if (File.Exists (filename)) {
                File.Delete (filename);
            }
            FileStream fs = File.Create (filename);
            bf.Serialize (fs, mUserDataMap);
            fs.Close ();
        } catch (Exception e) {
            Debug.LogWarning ("Save UsersData file failed:" + filename + ". Exception:" + e.Message);
        }
    }

    /// <summary>
    /// Expects a JSON array of user objects with an integer "id". Known users go through
    /// updateContent, which may reject older data, and unknown ones are created from the JSON. The
    /// cache is saved afterwards even when the content wasn't an array.
    /// </summary>
    public void parseDataFromJsonString (string content)
    {
        JsonData rootData = JsonMapper.ToObject (content);
        if (rootData != null && rootData.IsArray) {

            IList<JsonData> users = rootData.ValueAsArray ();

            foreach (JsonData dataJson in users) {
                //被拉取出来的用户列表，不会判断对错，统一为同步的
                JsonData id = dataJson ["id"];

                if (id.IsInt) {
                    int uid = id.ValueAsInt ();
                    if (mUserDataMap.ContainsKey (uid)) {
                        mUserDataMap [uid].updateContent (dataJson);
                    } else {
                        UserDataInfo newData = UserDataInfo.CreateUserDataInfoFromJsonData (uid, dataJson);
                        if (newData != null) {
                            mUserDataMap.Add (uid, newData);
                        }
                    }
                }
            }
        }

        saveCache();   
    }
}
