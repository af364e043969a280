/*
 * Central constants and path helpers for the app's scene names and local storage under Unity's
 * persistent and temporary cache folders. Cookie data is saved only in CaltatiaFileIO's encrypted
 * format, but loading also accepts a plain-text cookie file, which is deleted once read. Folder
 * getters create their directories on demand and return paths that end in SEP. Downloaded
 * resources map to a cache path under the FileTransfer temp folder, keyed by an MD5 of the file
 * name. getHashCacheWWWUrl turns an existing cached file into a file: URL.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class GlobalSettings
{
    public static readonly string UNITY_TRANSITION_SCENE = "Entrance";
    public static readonly string UNITY_LOGIN_SCENE = "Login";
    public static readonly string UNITY_GAME_SCENE = "QA_Game";
    public static readonly string UNITY_MAIN_SCENE = "MainScene";
    public static readonly string PHOTO_POST_FIX = ".png";

    //- [SO-254]
    public static readonly bool UNITY_MAIN_PAGE = true;    
    public static readonly bool STICKMEN_PHASE_1 = true;

    //- Potential future use
    public static bool AutoLogin = true;

    /// <summary>
    /// Separator used to join the paths built in this class instead of Path.Combine.
    /// </summary>
    public static readonly string SEP = "/";
    public static readonly string CAMPAIGN = "Campaign";
    public static readonly string USER_DATA_SET = "UsersDataSet";

    /// <summary>
    /// Built once at type initialization and ending with a trailing separator, so callers append
    /// names directly.
    /// </summary>
    public static readonly string LocalCampaignCache = Application.persistentDataPath + SEP + CAMPAIGN + SEP;
    protected static readonly string LocalAllUsersCache = Application.persistentDataPath + SEP + USER_DATA_SET + SEP;
	
    //- [COOKIN PART] <------------------------------------------------------------
    private static string m_CookiePath = "cookie.txt";
    private static string m_EncryptedCookiePath = "cookie";
    private static string m_ShareCachePath = "share";

    /// <summary>
    /// Folder name under temporaryCachePath that holds hashed resource copies; see
    /// getHashCachePath.
    /// </summary>
    public static readonly string CACHE_TRANSFER = "FileTransfer";

    //- for screen shot and share
    public static string ShareTempPath()
    {
        return Application.temporaryCachePath + SEP + m_ShareCachePath;
    }


    //- [COOKIN PART] session and users data preparation ----------------------->

    //- load and delete it
    public static string LoadCookieData()
    {
        // The plain cookie.txt takes priority and is deleted after one read, so the next call
        // reads the encrypted cookie file; returns null when neither exists.
        string filePath = Application.persistentDataPath + SEP + m_CookiePath;
        if (File.Exists(filePath))
        {
            string cookieContent = File.ReadAllText(filePath);
            File.Delete(filePath);
            return cookieContent;
        }

        string encryptedFilePath = Application.persistentDataPath + SEP + m_EncryptedCookiePath;
        return CaltatiaFileIO.loadTextFile(encryptedFilePath, true);
    }

    //- using encryped file
    public static void SaveCookieData(string cookieContent)
    {
        // Only the encrypted file is written; nothing here produces the plain cookie.txt.
        string filePath = Application.persistentDataPath + SEP + m_EncryptedCookiePath;
        CaltatiaFileIO.saveTextFile(filePath, cookieContent, true);
    }

    public static void DeleteCookieData()
    {
        // Removes both the plain and the encrypted cookie file, each only if present.
        string filePath = Application.persistentDataPath + SEP + m_CookiePath;
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        string encryptedFilePath = Application.persistentDataPath + SEP + m_EncryptedCookiePath;
        if (File.Exists(encryptedFilePath))
        {
            File.Delete(encryptedFilePath);
        }
    }

    //- exists after login success
    public static string GetUsersDataFolder()
    {
        // Creates the folder if it is missing, so callers receive an existing directory.
        if (!Directory.Exists(LocalAllUsersCache))
        {
            Directory.CreateDirectory(LocalAllUsersCache);
        }

        return LocalAllUsersCache;
    }

    //- need delete after offline display over
    public static string GetSchoolCampaignDataFolder(int school)
    {
        if (!Directory.Exists(LocalCampaignCache))
        {
            Directory.CreateDirectory(LocalCampaignCache);
        }

        // For school 1004 this yields <persistentDataPath>/Campaign/1004/.
        string schoolDir = LocalCampaignCache + school + SEP;
        if (!Directory.Exists(schoolDir))
        {
            Directory.CreateDirectory(schoolDir);
        }

        return schoolDir;
    }

    //- search specific video file The file(.mp4) is material(image, sound, video), in Campaign(1004_Campaign_1_0_plot) directory
    public static List<FileInfo> GetOfflineVideoList()
    {
        List<FileInfo> videoFileList = new List<FileInfo>();

        string locaPath = Application.persistentDataPath + SEP;
        if (Directory.Exists(locaPath))
        {
            DirectoryInfo dir = new DirectoryInfo(locaPath);

            //- directory under persistent
            foreach (DirectoryInfo next in dir.GetDirectories())
            {
                // Skips the campaign and user data folders; only files directly inside each other
                // subfolder are checked, so videos in the persistent root or in deeper folders are
                // not listed.
                if (next.Name == CAMPAIGN || next.Name == USER_DATA_SET)
                {
                    continue;
                }

                FileInfo[] vFiles = next.GetFiles("*", SearchOption.TopDirectoryOnly);
                foreach (FileInfo file in vFiles)
                {
                    // Lower-casing first makes the extension test case-insensitive, so .MP4 also
                    // matches.
                    if (file.Name.ToLower().EndsWith(".mp4"))
                    {
                        videoFileList.Add(file);
                    }
                }
            }
        }

        return videoFileList;
    }


    //- return the url for WWW search local persistent path
    public static string getWWWLocalLoadPath(string path)
    {
        string filePath = null;
        // Gives file:/var/a.png for /var/a.png and file:/C:/a.png for C:/a.png.
        if (path.StartsWith(SEP))
        {
            filePath = "file:" + path;
        }
        else
        {
            filePath = "file:/" + path;
        }

        return filePath;
    }

    /// <summary>
    /// Gets the cached www pointed to the link, or directly returns the link.
    /// </summary>
    public static bool getHashCacheWWWUrl(string link, ref string url)
    {
        bool resourceCached = false;
        // A null or empty link is passed through as the url and reported as not cached.
        if (string.IsNullOrEmpty(link))
        {
            url = link;
        }
        else
        {
            // Returns true only when the hashed cache file exists, with url set to its file: URL;
            // otherwise url is the original link.
            string filePath = getHashCachePath(link);
            if (File.Exists(filePath))
            {
                resourceCached = true;
                url = getWWWLocalLoadPath(filePath);
            }
            else
            {
                url = link;
            }
        }

        return resourceCached;
    }

    public static string GetCacheFileTransferPath()
    {
        return Application.temporaryCachePath + SEP + CACHE_TRANSFER;
    }

    /// <summary>
    /// Gets the hashed cache path.
    /// </summary>
    /// <returns>The hash cache path.</returns>
    /// <param name="link">relative or absolute path of the resource.</param>
    public static string getHashCachePath(string link)
    {
        //- hash ONLY the file name without extension
        string nameWithoutExtension = Path.GetFileNameWithoutExtension(link);
        string fileName = Path.GetFileName(link);
        string hashFolderName = hashMd5(nameWithoutExtension, false);
        return GetCacheFileTransferPath() + "/" + hashFolderName + "/" + fileName;
    }

    public static string hashMd5(string input, bool isUpper)
    {
        string format = isUpper ? "X2" : "x2";

        // Use input string to calculate MD5 hash
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        // ASCII encoding turns each non-ASCII character into '?', so names differing only in such
        // characters hash alike.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        // Convert the byte array to hexadecimal string
        StringBuilder sb = new StringBuilder();
        // Each of the 16 hash bytes becomes two hex digits, giving 32 characters in the case
        // chosen by isUpper.
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString(format));
        }
        return sb.ToString();
    }
}
