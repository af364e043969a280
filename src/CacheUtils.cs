/*
 * Deletes locally cached files: the per-user cache files under the users data folder, and the
 * campaign quest and data files, each searched through all subfolders. The component hides its
 * GameObject on Awake, so these methods are reached through calls or event bindings from other
 * objects.
 */
using System;
using UnityEngine;
using System.IO;

public class CacheUtils : MonoBehaviour {

    private void Awake() {
        gameObject.SetActive (false);
    }
    /// <summary>
    /// Matches by file-name suffix at any depth. This removes every per-user userCache.bin written
    /// by UserLocalCache and the UserLists.bin written by UsersDataManager; other files stay. A
    /// missing folder is skipped.
    /// </summary>
    public void clearUserCache() {
        string usersFolder = GlobalSettings.GetUsersDataFolder();
        DirectoryInfo usersDir = new DirectoryInfo(usersFolder);

        if (usersDir.Exists) {
            string[] userFiles = Directory.GetFiles(usersFolder,"*",SearchOption.AllDirectories);
            foreach (string fn in userFiles) {
                if (fn.EndsWith("userCache.bin")) {
                    File.Delete(fn);
                } else if (fn.EndsWith("UserLists.bin")) {
                    File.Delete(fn);
                }
            }
        }
    }

    /// <summary>
    /// Only files whose names end in .quest or .data are removed; folders are kept.
    /// </summary>
    public void clearCampaignCache() {
        DirectoryInfo campaignDir = new DirectoryInfo(GlobalSettings.LocalCampaignCache);

        if (campaignDir.Exists) {
            DirectoryInfo dirInfo = new DirectoryInfo (GlobalSettings.LocalCampaignCache);

            foreach (FileInfo fileInfo in dirInfo.GetFiles("*", SearchOption.AllDirectories)) {
                if (fileInfo.Name.EndsWith (".quest")
                    || fileInfo.Name.EndsWith (".data")) {
                    fileInfo.Delete ();
                }
            }
        }
    }

    public void clearARCache() {
    }

    public void clearARVideoCache() {
    }
}
