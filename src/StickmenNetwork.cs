using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Net;
using System.Globalization;
using UnityEngine.Events;
using LitJson;
using UnityEngine.Networking;


/// <summary>
/// It is a MonoBehaviour because every network call runs as a coroutine started with
/// StartCoroutine, which needs a live component. Deactivating or destroying its GameObject stops
/// the requests in flight, and their callbacks never run.
/// </summary>
public class StickmenNetwork : MonoBehaviour {
    /// <summary>
    /// One entry of the persisted video-to-thumbnail map, with public fields so JsonUtility can
    /// read and write them. AddVideoThumbCache sets video_name and thumb_name on new entries and
    /// leaves scan_thumb_name unset.
    /// </summary>
    [Serializable]
    public class VideoThumbCacheItem 
    {
        public string video_name;
        public string thumb_name;
        public string scan_thumb_name;
        public VideoThumbCacheItem() { }
    }

    /// <summary>
    /// Holds a single array field because JsonUtility cannot use a bare array or List as the root
    /// object. AddVideoThumbCache replaces the whole array each time it inserts.
    /// </summary>
    [Serializable]
    public class VideoThumbCache
    {
        public VideoThumbCacheItem[] items;
    }

    /// <summary>
    /// Remembered login credentials. ParseLoginResult fills them after a successful login and
    /// stores them as JSON through GlobalSettings.SaveCookieData, and Awake restores them from
    /// GlobalSettings.LoadCookieData.
    /// </summary>
    [Serializable]
    public class CookieCache
    {
        public string user_name;
        public string password;
    }

    /// <summary>
    /// Reply shape of the transfer server. data holds the inner reply body as a JSON string that
    /// callers parse a second time, headers holds header text that the login path reads as its
    /// Set-Cookie value, and error flags a failed call. A null parse or error=true makes every
    /// envelope handler skip the inner data.
    /// </summary>
    [Serializable]
    public class TransferServerData
    {
        public string headers;
        public string data;
        public bool error;
    }

    /// <summary>
    /// Setting returned by api/setting/ios_check; GetIosCheckInfo hands it to its caller as parsed.
    /// </summary>
    [Serializable]
    public class IosCheckConfig
    {
        public bool url_open;
        public string url;
    }

    /// <summary>
    /// Root object so JsonUtility can map a {"config": ...} reply onto IosCheckConfig.
    /// </summary>
    [Serializable]
    public class IosCheck
    {
        public IosCheckConfig config;
    }

    /// <summary>
    /// Static switch read once in Awake: when true, m_LogicServer is overwritten with
    /// m_InnerTestServer before any request is built.
    /// </summary>
    private static bool USER_TEST_SERVER = false;
    /// <summary>
    /// Static map from a remote file URL to a substitute URL, consulted by DownloadResource only
    /// while USE_TRANSFER_SERVER is on. It is built once per process by the first Awake that sees
    /// the flag set, and every instance shares it.
    /// </summary>
    private static Dictionary<string, string> TRANSFER_FILES;

    /// <summary>
    /// Base URL for direct calls. Endpoint paths such as "api/users/login" are appended by plain
    /// concatenation, so the value must end with a slash.
    /// </summary>
    public string m_LogicServer;
    public string m_InnerTestServer;
    /// <summary>
    /// Used in two ways. Envelope requests (login, logout, iOS check, school, scan and comment
    /// calls) POST to this URL as it is, while campaign, team, user and achievement calls append
    /// their path to it as they do with m_LogicServer.
    /// </summary>
    public string m_TransferServer;
    /// <summary>
    /// File name under Application.persistentDataPath that holds the JSON of m_VideoThumbCache;
    /// Awake reads it and AddVideoThumbCache rewrites it.
    /// </summary>
    public string m_VideoThumbName = "video_thumb.txt";
    public bool USE_TRANSFER_SERVER = false;

    /// <summary>
    /// Set only by the direct RequestLogin path, from the server's Date header plus eight hours. It
    /// keeps its previous value if the header is missing or cannot be parsed.
    /// </summary>
    public DateTime LoginDate;

    /// <summary>
    /// Created by ParseLoginResult after a successful login and set back to null by both logout
    /// paths. The campaign calls use it without a null check, so they need a logged-in session.
    /// </summary>
    private CampaignDataSet m_CampaignData = null;
    private UsersDataManager m_UserInfoManager = null;

    /// <summary>
    /// A single instance that is changed in place and passed to callbacks. Each request builder
    /// reads its cookie and CSRF token at the moment the request is created.
    /// </summary>
    private LoginResult m_LoginResult = new LoginResult();
    private SchoolInfo m_SchoolInfo = new SchoolInfo();
    private ScanInfo m_ScanInfo = new ScanInfo();
    private BarrageInfo m_BarrageInfo = new BarrageInfo();
    private IosCheck m_IosCheck = new IosCheck();
    /// <summary>
    /// Loaded from disk in Awake and never null afterwards, though its items array can be null
    /// until the first AddVideoThumbCache.
    /// </summary>
    private VideoThumbCache m_VideoThumbCache;
    private CookieCache m_CookieCache;
    

	/// <summary>
	/// Assigned in Awake, so it is null before any instance has woken, and the last instance to
	/// wake replaces any earlier one.
	/// </summary>
	private static StickmenNetwork _Instance;

    private UserLocalCache m_UserLocalCache = new UserLocalCache();

    public static StickmenNetwork Instance
	{
		get 
		{
			return _Instance;
		}
	}

    /// <summary>
    /// Returns the live object rather than a copy, so a caller that keeps it sees later logins and
    /// the Clear on logout.
    /// </summary>
    public LoginResult loginResult
    {
        get { return m_LoginResult; }
    }

	public SchoolInfo schoolInfo
	{
		get { return m_SchoolInfo; }
	}

	public ScanInfo scanInfo
	{
		get { return m_ScanInfo; }
	}

	public BarrageInfo barrageInfo
	{
		get { return m_BarrageInfo; }
	}

    public VideoThumbCache videoThumbCache
    {
        get { return m_VideoThumbCache; }
    }

    public CookieCache cookieCache
    {
        get { return m_CookieCache; }
    }

    /// <summary>
    /// Can be null until a reply to GetIosCheckInfo has been parsed, because new IosCheck() leaves
    /// config unset.
    /// </summary>
    public IosCheckConfig iosCheckConfig
    {
        get { return m_IosCheck.config; }
    }

    public CampaignDataSet campaignData
    {
        get { return m_CampaignData; }
    }

    /// <summary>
    /// Null before login and after either logout; ParseLoginResult creates it only for a positive
    /// userId.
    /// </summary>
    public UsersDataManager userDataManager
    {
        get { return m_UserInfoManager; }
    }

    public UserLocalCache userLocalCache
    {
        get { return m_UserLocalCache; }
    }

    //-----------------------------------------------------------------------------------
    // 
    //-----------------------------------------------------------------------------------
    void Awake()
    {
		// Unity does not fix the Awake order between objects, so code running in another object's
		// Awake may still find Instance null.
		_Instance = this;

        // Runs before any request exists, so every later URL built from m_LogicServer points at
        // the inner test server.
        if (USER_TEST_SERVER)
        {
            m_LogicServer = m_InnerTestServer;
        }

        string sVideoThumbCache = Application.persistentDataPath + "/" + m_VideoThumbName;
        string sVideoThumbJson = string.Empty;

        // A missing file gives an empty cache whose items array is null, a case AddVideoThumbCache
        // handles.
        if (File.Exists(sVideoThumbCache))
        {
            sVideoThumbJson = File.ReadAllText(sVideoThumbCache);
            m_VideoThumbCache = JsonUtility.FromJson<VideoThumbCache>(sVideoThumbJson);
        }
        else
        {
            m_VideoThumbCache = new VideoThumbCache();
        }

        //cookie cache
        string cookieJson = GlobalSettings.LoadCookieData();
        // With no stored cookie data, the cache starts with null user_name and password until a
        // login fills them.
        if(string.IsNullOrEmpty(cookieJson))
        {
            m_CookieCache = new CookieCache();
        }
        else
        {
            m_CookieCache = JsonUtility.FromJson<CookieCache>(cookieJson);
        }

        //transfer test
        if(USE_TRANSFER_SERVER && TRANSFER_FILES == null)
        {
            TRANSFER_FILES = new Dictionary<string, string>();
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/school/demo_school1/splash/768x1024.png", "http://files.example/m/stickmen2_test/splash.png");

            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/school/demo_school1/ar/solvatia1_1535339601389512.dat", "http://files.example/m/stickmen2_test/test_dat.dat");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/school/demo_school1/ar/solvatia1_1535339601389512.xml", "http://files.example/m/stickmen2_test/test_dat.xml");

            //scan_1
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/image_1535339702983928.jpg", "http://files.example/m/stickmen2_test/image_1535339376978090.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/15353397032.jpg", "http://files.example/m/stickmen2_test/15353397032.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/video/demo_school1/demo_teacher1/EFB.mp4", "http://files.example/m/stickmen2_test/EFB.mp4");

            //scan_2
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/image_1535339376978090.jpg", "http://files.example/m/stickmen2_test/image_scan2.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/1535339377test_1531380583518123.jpg_ObfjrIi.jpg", "http://files.example/m/stickmen2_test/image_scan2_thumb.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/video/demo_school1/demo_teacher1/B2D25495.mp4", "http://files.example/m/stickmen2_test/B2D25495.mp4");

            //scan_3
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/image_1532935565447473.jpg", "http://files.example/m/stickmen2_test/image_1532935565447473.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/1532935565d.jpg", "http://files.example/m/stickmen2_test/1532935565d.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/video/demo_school1/demo_teacher1/9DE0F44B.mp4", "http://files.example/m/stickmen2_test/9DE0F44B.mp4");

            //scan_4
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/image_1535339390075314.jpg", "http://files.example/m/stickmen2_test/image_1535339390075314.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/thumb/demo_school1/demo_teacher1/1535339390demo_map.jpg", "http://files.example/m/stickmen2_test/image_scan4.jpg");
            TRANSFER_FILES.Add("http://203.0.113.10:8001/m/video/demo_school1/demo_teacher1/F02.mp4", "http://files.example/m/stickmen2_test/F02.mp4");
        }
	}

    /// <summary>
    /// Pushes the walking steps reported by the platform into the walking achievement and then
    /// uploads the user's custom key/value data. It does nothing before login, because
    /// userDataManager exists only after ParseLoginResult, and a count of zero or less skips both
    /// steps.
    /// </summary>
    public void CheckStepCounts()
    {
        if (userDataManager == null)
        {
            return;
        }
        int steps = PlatformHelper.GetOutdoorStepsCount();
        if (steps > 0)
        {
            // Any achievement definition that this progress unlocks is forwarded to the global
            // achievement event.
            AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_WALKING, steps, delegate (AchievementDefine define) {
                AchievementManager.OnAchievementEvent(define);
            });
            // The empty callback discards the result. On success, onSubmitCustomKeyValue still
            // saves the user cache itself.
            onSubmitCustomKeyValue(delegate (RequestResult resultCode) {
            });
        }
    }

	//-----------------------------------------------------------------------------------
    // 判断是否已经登录
    //-----------------------------------------------------------------------------------
    public bool IsLogin()
    {
        // Being logged in means both the CSRF token and the combined cookie string are non-empty.
        // ParseLoginResult sets them together from a Set-Cookie header, and m_LoginResult.Clear on
        // logout resets them.
        return !(string.IsNullOrEmpty(m_LoginResult.csrftoken) || string.IsNullOrEmpty(m_LoginResult.cookie));
    }
    //-----------------------------------------------------------------------------------
    // 【回调返回类型】
    //-----------------------------------------------------------------------------------
    public delegate void LoginCallback(LoginResult result);
	public delegate void IosCheckCallback(IosCheckConfig config);
    public delegate void SchoolInfoCallback(SchoolInfo info);
	public delegate void ScanInfoCallback(ScanInfo info);
	public delegate void BarrageInfoCallback(BarrageInfo info);
	public delegate void SendBarrageCallback();
	/// <summary>
	/// bSuccess tells whether the WWW finished without error. filepath is the local file path,
	/// which DownloadResource fills for both cached and fresh downloads, and www gives access to
	/// the loaded bytes or texture.
	/// </summary>
	public delegate void DownloadCallback(bool bSuccess, string filepath, WWW www);
    /// <summary>
    /// Continuation that each Request* coroutine invokes once its request completes. The public
    /// wrappers supply it to parse the reply and translate it into their own callback type.
    /// </summary>
    private delegate void NetworkCallback(UnityWebRequest request);
    /// <summary>
    /// Used only by the direct login path, which works with HttpWebRequest instead of
    /// UnityWebRequest.
    /// </summary>
    private delegate void HttpCallback(HttpWebRequest request);

    public delegate void AchievementGetCallback(RequestResult resultCode, string content);

    public delegate void StartCaptureBallQuestCounDownCallback(RequestResult resultCode, string content);
	//-----------------------------------------------------------------------------------
    // 【登录】
    //-----------------------------------------------------------------------------------
    public void UserLogin(string username, string password, LoginCallback callback)
    {
        // In transfer mode, the envelope's headers text takes the place of the Set-Cookie header.
        // isError is cleared before the check, so a missing or failed envelope still reports no
        // error and leaves the earlier tokens in place.
        if(USE_TRANSFER_SERVER)
        {
            StartCoroutine(RequestLoginTransferServer(username, password, delegate (UnityWebRequest request)
            {
                TransferServerData transData = JsonUtility.FromJson<TransferServerData>(request.downloadHandler.text);
                m_LoginResult.isError = false;

                if (transData != null && (!transData.error))
                {
                    ParseLoginResult(username, password, transData.headers, transData.data);
                }
                callback(m_LoginResult);
            }));
        }
        else
        {
            // Direct login uses HttpWebRequest so that the Set-Cookie response header can be read
            // from response.Headers.
            StartCoroutine(RequestLogin(username, password, delegate (HttpWebRequest request)
            {
                HttpWebResponse response = null;
                try
                {
                    response = request.GetResponse() as HttpWebResponse;
                }
                catch (WebException e)
                {
                    // A WebException still carries the server's reply for HTTP error statuses, so
                    // its Response is used to read the status and body. For connection or
                    // name-resolution failures Response is null.
                    response = e.Response as HttpWebResponse;
                    print(e.Message);
                }
                catch (InvalidOperationException)
                {

                }
                string dataStr = string.Empty;
                if (request.HaveResponse && response != null)
                {
                    StreamReader myStreamReader = new StreamReader(response.GetResponseStream());
                    dataStr = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                    myStreamReader.Dispose();

                    // Only 404, 502 and 408 count as a failed login. Any other status, for example
                    // 400 or 401, still goes to ParseLoginResult, which uses LoginUtils and the
                    // userId to decide whether user data is set up.
                    m_LoginResult.isError = response == null || response.StatusCode == HttpStatusCode.NotFound
                        || response.StatusCode == HttpStatusCode.BadGateway || response.StatusCode == HttpStatusCode.RequestTimeout;
                    if (!m_LoginResult.isError)
                    {
                        // 登录成功
                        var respHeaders = response.Headers;
                        // Headers.Get joins several Set-Cookie values with commas into one string,
                        // which ParseLoginResult then scans for both sessionid= and csrftoken=.
                        string tokenHeader = respHeaders.Get("Set-Cookie");
                        ParseLoginResult(username, password, tokenHeader, dataStr);
                    }
                }
                else
                {
                    // 认为登录成功
                    m_LoginResult.isError = false;
                }

                if (callback != null)
                {
                    callback.Invoke(m_LoginResult);
                }
            }));
        }
    }

	//-----------------------------------------------------------------------------------
    // 【退出登录】
    //-----------------------------------------------------------------------------------
    public void UserLogout()
    {
        GlobalSettings.AutoLogin = false;
		// StartCoroutine runs RequestLogout up to its first yield at once. The logout request is
		// therefore built with the current cookie and tokens before the Clear below wipes them,
		// and swapping these two lines would send an empty session.
		StartCoroutine(RequestLogout());
		m_LoginResult.Clear();
        // This requires m_UserInfoManager to be non-null, which means a login that got through
        // ParseLoginResult with a positive userId; PassiveUserLogout checks for null instead.
        m_UserInfoManager.onUserLogOut();
        //data clear
        m_SchoolInfo.Clear();
		m_ScanInfo.Clear();
        m_CampaignData = null;
        m_UserInfoManager = null;
        m_UserLocalCache.clearUserCache();
    }

    /// <summary>
    /// Local logout used by loginConflictUINotify. No logout request is sent, and the user manager
    /// is notified only if one exists. The rest of the reset matches UserLogout: login, school and
    /// scan data are cleared, the managers are dropped and the local user cache is emptied.
    /// </summary>
    protected void PassiveUserLogout()
    {
        GlobalSettings.AutoLogin = false;
        m_LoginResult.Clear();
        if (m_UserInfoManager != null)
        {
            m_UserInfoManager.onUserLogOut();
        }

        //data clear
        m_SchoolInfo.Clear();
        m_ScanInfo.Clear();
        m_CampaignData = null;
        m_UserInfoManager = null;
        m_UserLocalCache.clearUserCache();
    }

	/// <summary>
	/// m_IosCheck is replaced only when a reply parses to a non-null object. On any failure the
	/// callback receives the previous config, which may be null.
	/// </summary>
	public void GetIosCheckInfo(IosCheckCallback callback)
	{
		StartCoroutine(RequestIosCheck(delegate (UnityWebRequest request) {
            if (USE_TRANSFER_SERVER)
            {
                TransferServerData transData = JsonUtility.FromJson<TransferServerData>(request.downloadHandler.text);
                if (transData!= null && (!transData.error))
                {
                    IosCheck iosCheck = JsonUtility.FromJson<IosCheck>(transData.data);
                    if (iosCheck != null)
                    {
                        m_IosCheck = iosCheck;
                    }
                }
            }
            else
            {
                // In direct mode, success means no transport error and status 200; the body is the
                // IosCheck JSON itself, with no envelope.
                if (!request.isError && request.responseCode == 200)
                {
					IosCheck iosCheck = JsonUtility.FromJson<IosCheck>(request.downloadHandler.text);
					if (iosCheck != null)
					{
						m_IosCheck = iosCheck;
					}
                }
            }

			if (callback != null)
			{
				callback(m_IosCheck.config);
			}
		}));
	}

	//-----------------------------------------------------------------------------------
    // 【校园信息】
    //-----------------------------------------------------------------------------------
	public void GetSchoolInfo(string schoolName, SchoolInfoCallback callback)
    {
        // Both branches either parse into the shared m_SchoolInfo through SchoolInfoUtils or clear
        // it. The callback therefore receives the same object every time and has to tell success
        // from failure by its contents.
        StartCoroutine(RequestSchoolInfo(schoolName, delegate (UnityWebRequest request) {
            if (USE_TRANSFER_SERVER)
            {
                TransferServerData transData = JsonUtility.FromJson<TransferServerData>(request.downloadHandler.text);
                if (transData != null && (!transData.error))
                {
                    SchoolInfoUtils.ParseFromJsonString(transData.data, ref m_SchoolInfo);
                }
                else
                {
                    m_SchoolInfo.Clear();
                }
            }
            else
            {
                if (!request.isError && request.responseCode == 200)
                {
                    SchoolInfoUtils.ParseFromJsonString(request.downloadHandler.text, ref m_SchoolInfo);
                }
                else
                {
                    m_SchoolInfo.Clear();
                }
            }

            if (callback != null)
            {
                callback(m_SchoolInfo);
            }
        }));
    }

	public void GetScanInfo(ScanInfoCallback callback)
	{
		StartCoroutine(RequestScanInfo(delegate (UnityWebRequest request) {

            if (USE_TRANSFER_SERVER)
            {
                TransferServerData transData = JsonUtility.FromJson<TransferServerData>(request.downloadHandler.text);
                if (transData != null && (!transData.error))
                {
                    // The api/ar reply is a bare JSON array, so it is wrapped under an "array" key
                    // before parsing. A body of [{...},{...}] becomes {"array":[{...},{...}]}.
                    string scanData = "{\"array\":"+transData.data + "}";
                    ScanInfoUtils.ParseFromJsonString(scanData, ref m_ScanInfo);
                }
                else
                {
                    m_ScanInfo.Clear();
                }
            }
            else
            {
                if (!request.isError && request.responseCode == 200)
                {
                    string scanData = "{\"array\":" + request.downloadHandler.text + "}";
                    ScanInfoUtils.ParseFromJsonString(scanData, ref m_ScanInfo);
                }
                else
                {
                    // A failed request clears the previous scan list, so GetBarrageInfo will find
                    // no video until the next successful fetch.
                    m_ScanInfo.Clear();
                }
            }

			if (callback != null)
			{
				callback(m_ScanInfo);
			}
		}));
	}

	public void GetBarrageInfo(string videoName, BarrageInfoCallback callback)
	{
		// Comments are fetched by scan id, so the video name is first matched to its scan item by
		// a linear search over the last GetScanInfo result, and the first item whose videoFile
		// matches wins. With no match, or before scan info has been loaded, the callback gets null
		// and no request is made.
		ScanInfo.ScanInfoItem foundItem = null;
		for (int i = 0; i < m_ScanInfo.items.Count; i++)
		{
			if (m_ScanInfo.items[i].videoFile == videoName)
			{
				foundItem = m_ScanInfo.items[i];
				break;
			}
		}

		if (foundItem == null)
		{
			if (callback != null)
			{
				callback(null);
			}
		}
		else
		{
			// Cleared and tagged before the request, so m_BarrageInfo names the requested video
			// even if the reply fails, and on failure the callback receives this cleared object.
			m_BarrageInfo.Clear();
			m_BarrageInfo.videoName = videoName;

			StartCoroutine(RequestBarrageInfo(foundItem.id, delegate (UnityWebRequest request) {
				if (USE_TRANSFER_SERVER)
				{
					TransferServerData transData = JsonUtility.FromJson<TransferServerData>(request.downloadHandler.text);
					if (transData != null && (!transData.error))
					{
                        string barrageData = "{\"array\":" + transData.data + "}";

                        // JsonUtility cannot read a root array, hence the same "array" wrapper as
                        // for scan info. Each parsed entry is then copied field by field into a
                        // new BarrageInfoItem.
                        BarrageInfoJsonRoot barrageJson = JsonUtility.FromJson<BarrageInfoJsonRoot>(barrageData);
						if (barrageJson != null && barrageJson.array != null)
						{
							// isError is set to false only here, after a parse that produced an
							// array. An empty array still counts as success with zero items.
							m_BarrageInfo.isError = false;
							m_BarrageInfo.items.Clear();
							for (int i = 0; i < barrageJson.array.Length; i++)
							{
								BarrageInfo.BarrageInfoItem item = new BarrageInfo.BarrageInfoItem();
								item.id = barrageJson.array[i].id;
								item.text = barrageJson.array[i].text;
								item.time = barrageJson.array[i].time;
								item.uid = barrageJson.array[i].uid;
								item.username = barrageJson.array[i].username;
								m_BarrageInfo.items.Add(item);
							}
						}
					}
				}
				else
				{
					// The direct branch repeats the envelope branch's parsing on the raw body, so
					// a change to one copy needs the same change in the other.
					if (!request.isError && request.responseCode == 200)
					{
                        string barrageData = "{\"array\":" + request.downloadHandler.text + "}";

                        BarrageInfoJsonRoot barrageJson = JsonUtility.FromJson<BarrageInfoJsonRoot>(barrageData);
						if (barrageJson != null && barrageJson.array != null)
						{
							m_BarrageInfo.isError = false;
							m_BarrageInfo.items.Clear();
							for (int i = 0; i < barrageJson.array.Length; i++)
							{
								BarrageInfo.BarrageInfoItem item = new BarrageInfo.BarrageInfoItem();
								item.id = barrageJson.array[i].id;
								item.text = barrageJson.array[i].text;
								item.time = barrageJson.array[i].time;
								item.uid = barrageJson.array[i].uid;
								item.username = barrageJson.array[i].username;
								m_BarrageInfo.items.Add(item);
							}
						}
					}
				}

				if (callback != null)
				{
					callback(m_BarrageInfo);
				}
			}));
		}
	}

	/// <summary>
	/// The callback runs only for a 200 reply with no transport error. On failure it is not called
	/// at all.
	/// </summary>
	public void SendBarrage(int scanId, string text, SendBarrageCallback callback)
	{
		StartCoroutine( RequestSendBarrage(scanId, text, delegate (UnityWebRequest request) {
            
            if (callback != null && IsRequestSucceed(request))
			{
				callback();
			}
		}));
	}

    //-----------------------------------------------------------------------------------
    // 
    //-----------------------------------------------------------------------------------
    public WWW DownloadResource(string path, DownloadCallback callback, StickmenCampaign cpnTarget = null)
    {
        if(string.IsNullOrEmpty(path))
        {
            // 参数错误
            if (callback != null)
            {
                callback.Invoke(false, string.Empty, null);
            }
            return null;
        }

        // Campaign resources go under the campaign's own data folder and everything else under
        // persistentDataPath. Both use the same hashed layout, so a given URL maps to the same
        // relative name in either root.
        string localPath = (cpnTarget != null) ? GetLocalCampaignPath(cpnTarget, path) : GetLocalPath(path);
        WWW www;
        if (File.Exists(localPath))
        {
            string filepath = "file:///" + localPath;
            www = new WWW(filepath);
            // An empty writePath stops RequestDownload from writing the bytes back over the cached
            // file. The callback is given localPath because RequestDownload reports an empty path
            // when it writes nothing.
            StartCoroutine(RequestDownload(www, string.Empty,delegate(bool bSuccess, string filepathTemp, WWW w)
            {
                if (callback != null)
                {
                    callback.Invoke(bSuccess, localPath, www);
                }
            }));
        }
        else
        {
            // 测试代码
            if(USE_TRANSFER_SERVER && TRANSFER_FILES.ContainsKey(path))
            {
                path = TRANSFER_FILES[path];
            }

            www = new WWW(path);
            print("Net: Downloading: " + path);
            // Here RequestDownload creates the hashed folder and writes the downloaded bytes to
            // localPath, whose path it passes to the callback.
            StartCoroutine(RequestDownload(www, localPath, delegate (bool bSuccess, string filepath, WWW w)
            {
                if (callback != null)
                {
                    callback.Invoke(bSuccess, filepath, www);
                }
            }));
        }
        return www;
    }

    public static string GetLocalPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        string localPath = string.Empty;
        int lastFileNamePos = path.LastIndexOf("/");
        // A path with no slash, or with only a leading one, is not hashed and is appended to
        // persistentDataPath as it is.
        if (lastFileNamePos > 0)
        {
            string strFolder = path.Substring(0, lastFileNamePos);
            string strFileName = path.Substring(lastFileNamePos + 1, path.Length - lastFileNamePos - 1);

            string strExt = string.Empty;
            int extDot = strFileName.LastIndexOf(".");
            // An extension is split off only when the dot is not the first character and at least
            // two characters follow it. "a.png" keeps "png", while for "a.c" or ".png" the whole
            // name, dot included, is hashed and no extension is added.
            if (extDot > 0 && extDot < strFileName.Length - 2)
            {
                strExt = strFileName.Substring(extDot + 1, strFileName.Length - extDot - 1);
                strFileName = strFileName.Substring(0, extDot);
            }

            // ToString("X") gives uppercase hex without padding, and negative hashes print as
            // their 32-bit two's complement, so -1 becomes FFFFFFFF and names never contain a
            // minus sign.
            strFolder = GetStableHashCode(strFolder).ToString("X");
            strFileName = GetStableHashCode(strFileName).ToString("X");
            if (strExt == string.Empty)
            {
                localPath = Application.persistentDataPath + "/" + strFolder + "/" + strFileName;
            }
            else
            {
                localPath = Application.persistentDataPath + "/" + strFolder + "/" + strFileName + "." + strExt;
            }
        }
        else
        {
            localPath = Application.persistentDataPath + "/" + path;
        }
        return localPath;
    }

    // FNV-1a: the same in every run, so the local names stay the same after a restart.
    private static int GetStableHashCode(string str)
    {
        // Each UTF-16 char is XORed in as a whole 16-bit value. The multiplication wraps modulo
        // 2^32 in C#'s default unchecked context, and the final cast reinterprets the bits as a
        // signed int.
        uint hash = 2166136261;
        foreach (char c in str)
        {
            hash = (hash ^ c) * 16777619;
        }
        return (int)hash;
    }

    /// <summary>
    /// Uses the same splitting and hashing as GetLocalPath, with cpn.getLocalDataFolder() as the
    /// root. A change to these rules in one method has to be made in the other too, or files
    /// already cached will no longer be found.
    /// </summary>
    public static string GetLocalCampaignPath(StickmenCampaign cpn, string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        string localPath = string.Empty;
        int lastFileNamePos = path.LastIndexOf("/");
        if (lastFileNamePos > 0)
        {
            string strFolder = path.Substring(0, lastFileNamePos);
            string strFileName = path.Substring(lastFileNamePos + 1, path.Length - lastFileNamePos - 1);

            string strExt = string.Empty;
            int extDot = strFileName.LastIndexOf(".");
            if (extDot > 0 && extDot < strFileName.Length - 2)
            {
                strExt = strFileName.Substring(extDot + 1, strFileName.Length - extDot - 1);
                strFileName = strFileName.Substring(0, extDot);
            }

            strFolder = GetStableHashCode(strFolder).ToString("X");
            strFileName = GetStableHashCode(strFileName).ToString("X");
            if (strExt == string.Empty)
            {
                localPath = cpn.getLocalDataFolder() + "/" + strFolder + "/" + strFileName;
            }
            else
            {
                localPath = cpn.getLocalDataFolder() + "/" + strFolder + "/" + strFileName + "." + strExt;
            }
        }
        else
        {
            localPath = cpn.getLocalDataFolder() + "/" + path;
        }
        return localPath;
    }

    /// <summary>
    /// Adds a video-to-thumbnail entry unless one with the same video_name already exists, so the
    /// first stored thumb name wins and a later different thumbName is ignored. Null entries are
    /// skipped during the search. The array is rebuilt through a List because arrays cannot grow,
    /// and the whole cache is rewritten to disk on every add.
    /// </summary>
    public void AddVideoThumbCache(string videoName, string thumbName)
    {
        if (m_VideoThumbCache.items != null)
        {
            foreach (var item in m_VideoThumbCache.items)
            {
                if (item != null)
                {
                    if (item.video_name == videoName)
                    {
                        return;
                    }
                }
            }
        }

        VideoThumbCacheItem newItem = new VideoThumbCacheItem();
        newItem.video_name = videoName;
        newItem.thumb_name = thumbName;

        List<VideoThumbCacheItem> itemList = null;
        if (m_VideoThumbCache.items == null)
        {
            itemList = new List<VideoThumbCacheItem>();
        }
        else
        {
            itemList = new List<VideoThumbCacheItem>(m_VideoThumbCache.items);
        }
        itemList.Add(newItem);
        m_VideoThumbCache.items = itemList.ToArray();

        string sJson = JsonUtility.ToJson(m_VideoThumbCache);
        string sVideoThumbCache = Application.persistentDataPath + "/" + m_VideoThumbName;
        // Writes to the same path Awake reads, overwriting the previous file.
        File.WriteAllText(sVideoThumbCache, sJson);
    }

    //-----------------------------------------------------------------------------------
    // 
    // ----------------------------------------------------------------------------------
    IEnumerator RequestLoginTransferServer(string username, string password, NetworkCallback callback)
    {
        string url = "api/users/login";
        // JsonMapper.ToJson on a string returns a quoted, escaped JSON literal, so a name such as
        // ab"c is sent as "ab\"c" and the envelope stays valid JSON.
        string data = "{\"type\":\"POST\",\"api\":\""+ url+"\",\"data\":{\"username\":" + JsonMapper.ToJson(username) + ",\"password\":" + JsonMapper.ToJson(password) + "}}";

        // The envelope is posted to m_TransferServer itself; the real API path travels inside the
        // body as "api".
        UnityWebRequest request = CreatePostRequest(m_TransferServer, data);
        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

	/// <summary>
	/// Does the blocking HttpWebRequest work on a worker thread through BeginGetRequestStream and
	/// keeps the coroutine alive by polling an event once per frame, so the main thread never waits
	/// on the network. The callback then runs on the main thread.
	/// </summary>
	IEnumerator RequestLogin(string username, string password, HttpCallback callback)
    {
        string data = string.Empty;
        HttpWebRequest request = null;
        string url = m_LogicServer + "api/users/login";
        data = "{\"username\":" + JsonMapper.ToJson(username) + ",\"password\":" + JsonMapper.ToJson(password) + "}";

        request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = "POST";
        request.ContentType = "application/json";

        //==========================================================================
        // Start the asynchronous operation to get the request stream. 
        // 实例化一个ManualResetEvent对象，参数传入false表示信号灯状态为red。
        // set()为green, reset()为red, WaitOne()表示阻塞, 等signal为green之后阻塞结束。
        ManualResetEvent asyncDone = new ManualResetEvent(false);
        request.CookieContainer = new CookieContainer();

        // Pass the asyncDone to the callback function.
        request.BeginGetRequestStream(new AsyncCallback((IAsyncResult asyncResult) =>
        {
            // This lambda runs on a thread-pool thread. It writes the JSON body through
            // handleHttpRequest and sets the event in finally, so the coroutine is released even
            // when sending or receiving throws.
            HttpWebRequest oWebRequest = asyncResult.AsyncState as HttpWebRequest;
            try
            {
                handleHttpRequest(oWebRequest, data);
                // The reply is waited for here, off the main thread; the GetResponse calls below
                // then return it, or throw its error again.
                oWebRequest.GetResponse();
            }
            catch (WebException)
            {
            }
            finally
            {
                // 设置set()为green
                asyncDone.Set();
            }
        }), request);

        // WaitOne(0) checks the event without blocking, and yield return 0 resumes on the next
        // frame, so this loop runs once per frame until the worker finishes.
        while (!asyncDone.WaitOne(0, false))
        {
            yield return 0;
        }
		try
		{
			// The server's Date header is parsed with the "R" (RFC 1123, GMT) pattern and shifted
			// eight hours ahead. Any failure, including an error status thrown again by
			// GetResponse, is swallowed and leaves LoginDate unchanged.
			string serverDate = request.GetResponse().Headers.Get("Date");

			CultureInfo provider = CultureInfo.CreateSpecificCulture("en-US");
			DateTime dt = DateTime.ParseExact(serverDate, "R", provider);
			LoginDate = dt.AddHours(8);
		}
		catch { }

		if (callback != null)
        {
            callback(request);
        }
    }

	//-----------------------------------------------------------------------------------
    // 【退出登录】
    //-----------------------------------------------------------------------------------
	IEnumerator RequestLogout()
	{
        // Nothing reads the reply. The envelope carries the session id and CSRF token in its body,
        // while the direct call carries them only in the headers that CreatePostRequest adds.
        UnityWebRequest request = null;
        if (USE_TRANSFER_SERVER)
        {
            string data = "{\"type\":\"POST\",\"api\":\"api/users/logout\",\"data\":{},\"session_id\":\"" + m_LoginResult.sessionId
                + "\",\"csrf_token\":\""+ m_LoginResult.csrftoken+"\"}";
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/users/logout";
            request = CreatePostRequest(url, "{}");
        }
		
		//--------------------------------------------------------------------------
        yield return request.Send();
    }

    //-----------------------------------------------------------------------------------
    // 
    //-----------------------------------------------------------------------------------
    IEnumerator RequestIosCheck(NetworkCallback callback)
	{
        UnityWebRequest request = null;
        if (USE_TRANSFER_SERVER)
        {
            // Built from the current tokens, which may be empty when this runs before login.
            string data = "{\"type\":\"GET\",\"api\":\"api/setting/ios_check\",\"data\":{},\"session_id\":\"" + m_LoginResult.sessionId
                + "\",\"csrf_token\":\"" + m_LoginResult.csrftoken + "\"}";
            print(data);
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/setting/ios_check";
            request = CreateGetRequest(url);
        }

        //--------------------------------------------------------------------------
        yield return request.Send();

		if (callback != null)
		{
			callback(request);
		}
	}

	/// <summary>
	/// Yields the WWW itself, which resumes the coroutine once the transfer ends; success means an
	/// empty error string. Bytes are written only when writePath is non-empty, and filepath is
	/// reported only in that case, so it stays empty on a successful read that writes nothing.
	/// </summary>
	IEnumerator RequestDownload(WWW www, string writePath, DownloadCallback callback)
	{
		yield return www;

		bool bSuccess = false;
		string filepath = string.Empty;
		if (string.IsNullOrEmpty(www.error))
        {
			bSuccess = true;
			if (!string.IsNullOrEmpty(writePath))
			{
				// 创建文件夹
				CreateFolderIfNotExist(writePath);

				// 写入文件
                Stream fileStream = File.Create(writePath);
				byte[] bytes = www.bytes;
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
				filepath = writePath;
			}
		}
		else
		{
			print("WWW Error: " + www.error);
		}

		if (callback != null)
		{
			callback(bSuccess, filepath, www);
		}
	}

    //----------------------------------------------------------------------------------------
    // 
    //----------------------------------------------------------------------------------------
    public void requestStartCountDownAnswerTime(StickmenCampaign cpn, StartCaptureBallQuestCounDownCallback cb)
    {
        // Success here means no transport error and status 200. A 403 is reported as a plain Error
        // rather than starting the login-conflict logout, and the raw body reaches cb in both
        // cases.
        StartCoroutine(RequestStartCaptureBallCountDown(cpn.campaignUID, delegate (UnityWebRequest request)
        {
            RequestResult resultCode = RequestResult.Succeed;
            if (request.isError || request.responseCode != 200)
            {
                resultCode = RequestResult.Error;
            }

            if(cb != null)
            {
                cb(resultCode, request.downloadHandler.text);
            }      
        }));
    }

    IEnumerator RequestStartCaptureBallCountDown(int cpnID, NetworkCallback callback)
    {
        //api/campaign / campaignUID / countdown_capture_ball
        string url = "api/campaign/" + cpnID + "/countdown_capture_ball";
        string serverChoice = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;

        string requestGetStr = serverChoice + url;

        UnityWebRequest request = CreateGetRequest(requestGetStr);
        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

    //----------------------------------------------------------------------------------------
    // 【服务器端获取全部的campaign数据】
    //----------------------------------------------------------------------------------------
    public void OnGetServerCampaignList(CommonDataCallback cb)
    {
        // Only a transport error counts as a failure here, so a reply with any HTTP status, 4xx
        // included, has its body passed to parseAllServerCampaignList. m_CampaignData must already
        // exist, which requires a completed login.
        StartCoroutine(RequestServerCampaignList(delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (request.isError)
            {
                resultCode = RequestResult.Error;
            }
            else
            {
                //Campaign List
                m_CampaignData.parseAllServerCampaignList(request.downloadHandler.text);
            }

            if (cb != null)
            {
                cb(resultCode);
            }
        }));
    }

    IEnumerator RequestServerCampaignList(NetworkCallback callback)
    {
        string serverChoice = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        //api/campaign/simpleall
        string requestGetStr = serverChoice + "api/campaign/simpleall";
        UnityWebRequest request = CreateGetRequest(requestGetStr);
        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

    //----------------------------------------------------------------------------------------
    // 【服务器端campaign数据更新】
    //----------------------------------------------------------------------------------------
    public void OnGetServerCampaignData(CommonDataCallback cb)
    {
        // Shared reply pattern used by most of the campaign, team and user calls below: 200 with
        // no transport error is success, 403 is LoginConflict and anything else is Error. On
        // LoginConflict, loginConflictUINotify logs out locally and cb is not called, so a waiting
        // caller learns of it only through the OnLoginConflict event.
        StartCoroutine(RequestServerCampaignData(m_LoginResult.schoolId, m_LoginResult.userId, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (!IsRequestSucceed(request))
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            else
            {
                //Campaign Data
                m_CampaignData.onCampaignDataUpdated(request.downloadHandler.text);
            }

            if(resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }
        }));
    }

    /// <summary>
    /// schoolId and userId are accepted but not placed in the URL. The newest update time held in
    /// m_CampaignData, formatted by SolvatiaServerTimeUtils, is sent as the updated_time query.
    /// </summary>
    IEnumerator RequestServerCampaignData(int schoolId, int userId, NetworkCallback callback)
    {
        System.DateTime latestTime = m_CampaignData.getLatestUpdateTime();
        //campaign?updated_time = 2017 - 10 - 30T08: 30:39.207
        string serverChoice = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        string requestGetStr = serverChoice + "api/campaign?updated_time=" + SolvatiaServerTimeUtils.ToSolvatiaServerTimeString(latestTime);

        UnityWebRequest request = CreateGetRequest(requestGetStr);
        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

    //----------------------------------------------------------------------------------------
    // 【加入一个CAMPAIGN】
    //----------------------------------------------------------------------------------------
    public void OnCheckJoinCampaign(int campaignId, string code, JoinCampaignCallback cb)
    {
        // On failure cb still gets JoinState.Unknown with both times at 0. On success,
        // ParseServerJoinResultData fills in the remaining campaign time and the time to start
        // through out parameters.
        StartCoroutine(RequestJoinCampaign(campaignId, code, delegate (UnityWebRequest request) {

            int campaignleftTime = 0;
            int timeToStart = 0;
            StickmenCampaign.JoinState resultState = StickmenCampaign.JoinState.Unknown;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                //CAMPAIGN Join Result
                resultState = StickmenCampaign.ParseServerJoinResultData(request.downloadHandler.text, out campaignleftTime, out timeToStart);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultState, campaignleftTime, timeToStart);
                }
            }
        }));
    }

    IEnumerator RequestJoinCampaign(int campaignId, string cpnCode, NetworkCallback callback)
    {
        string cmdStr = "api/campaign/" + campaignId + "/join";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        // The body is a LitJson object with the single code key, so the code is escaped by
        // JsonMapper.
        JsonData jdata = new JsonData();
        jdata[SolvatiaServerJsonKey.CampaignJoinRequest.KEY_CODE] = cpnCode;
        string data = JsonMapper.ToJson(jdata);

        UnityWebRequest request = CreatePostRequest(requestStr, data);

        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

    //----------------------------------------------------------------------------------------
    // 【更新本站点campaign team信息】
    //----------------------------------------------------------------------------------------
    public void OnUpdateCampaignTeamInfo(StickmenCampaign cpn, CampaignTeam team, UpdateTeamInfoCallback cb)
    {
        // On success the reply refreshes the campaign's participants, passing false where
        // OnGetCampaignPaticipantsInfo passes true, and then the users the campaign still lacks
        // are requested. cb runs here with the passed team and is also handed to
        // OnGetUsersInfoByTeam, which calls it again with the team rebuilt once user data arrives.
        // Both caches are saved before that second reply.
        StartCoroutine(RequestCampaignTeamInfo(team, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                cpn.parseParticipantsData(request.downloadHandler.text,false);

                string requestContent = CampaignDataSet.ConstructUserListForGetServerInfo(campaignData.getUsersDataInDemand(userDataManager));
                OnGetUsersInfoByTeam(requestContent, cpn, team.participantUID, cb);
                if (cb != null)
                {
                    cb(resultCode, team);
                }
                campaignData.saveCampaignData();
                userDataManager.saveCache();
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode, team);
                    }
                }
            }
        }));
    }

    //----------------------------------------------------------------------------------------
    // 【更新本站点campaign team信息】
    //----------------------------------------------------------------------------------------
    public void OnGetUsersInfoByTeam(string requestContent, StickmenCampaign cpn, int teamID, UpdateTeamInfoCallback cb)
    {
        // Merges the returned users into userDataManager, rebuilds the campaign's transient data
        // from them and looks the team up again by teamID. The as cast gives null if that
        // participant is not a CampaignTeam, and team stays null on failure.
        StartCoroutine(RequestUsersInfo(requestContent, delegate (UnityWebRequest request) {

            CampaignTeam team = null;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                userDataManager.parseDataFromJsonString(request.downloadHandler.text);
                cpn.constructTransientData(userDataManager);
                team = cpn.getParticipants(teamID) as CampaignTeam;
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }

            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode, team);
                }
            }
        }));
    }

    IEnumerator RequestCampaignTeamInfo(CampaignTeam team, NetworkCallback callback)
    {
        //api/team/custom
        string cmdStr = "api/team/custom";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        // The body comes from the team's own participant command and is posted to the shared
        // api/team/custom endpoint.
        UnityWebRequest request = CreatePostRequest(requestStr, team.CreateGetPaticipantCommand());

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 【更新本站点campaign team信息】
    //----------------------------------------------------------------------------------------
    public void OnGetCampaignPaticipantsInfo(StickmenCampaign cpn, CommonDataCallback cb)
    {
        // When users are missing, onCheckUserDatas is passed as the primary callback and cb as the
        // chained one, so the campaign's onConstructTransientDataFinished runs before cb. Both
        // caches are saved as soon as the participant reply is parsed, before the user info
        // returns. With nothing to fetch, the hook and cb run at once with Succeed.
        StartCoroutine(RequestCampaignPaticipants(cpn, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (!IsRequestSucceed(request))
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode);
                    }
                }
            }
            else
            {
                cpn.parseParticipantsData(request.downloadHandler.text,true);
                List<int> usersInDemand = campaignData.getUsersDataInDemand(userDataManager);
                if (usersInDemand.Count > 0)
                {
                    string requestContent = CampaignDataSet.ConstructUserListForGetServerInfo(usersInDemand);
                    OnGetUsersInfo(requestContent, onCheckUserDatas, cb);
                    campaignData.saveCampaignData();
                    userDataManager.saveCache();
                }
                else
                {
                    //处理没有user需要获取的情况
                    onCheckUserDatas(RequestResult.Succeed);
                    campaignData.saveCampaignData();
                    userDataManager.saveCache();
                    cb(RequestResult.Succeed);
                }               
            }
        }));
    }

    IEnumerator RequestCampaignPaticipants(StickmenCampaign cpn, NetworkCallback callback)
	{
		string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        
        UnityWebRequest request = null;
        // Campaigns without teams get their participants from the campaign detail endpoint by GET.
        // Team campaigns POST the campaign's participants command to api/team/custom.
        if (cpn.teamType == StickmenCampaign.CampaignTeamType.None)
        {
            //api/campaign / campaignUID / detail
            string cmdStr = "api/campaign/" + cpn.campaignUID + "/detail";
            requestStr += cmdStr;
            request = CreateGetRequest(requestStr);
            yield return request.Send();
        }
        else
        {
            string content = cpn.getPaticipantsInfoPostCommand();
             //api/team/custom
            string cmdStr = "api/team/custom";
            requestStr += cmdStr;
            request = CreatePostRequest(requestStr, content);
            yield return request.Send();
        }

		if(callback != null)
		{
			callback(request);
		}
    }

    /// <summary>
    /// Public because it is passed as a CommonDataCallback to OnGetUsersInfo. It forwards the
    /// result to the campaign data set once the users' info has been handled.
    /// </summary>
    public void onCheckUserDatas(RequestResult resultCode)
    {
        campaignData.onConstructTransientDataFinished(resultCode);
    }


//-----------------------------------------------------------------------------------------
//---------------------------【个人信息设置】--------------------------------------------------
//-----------------------------------------------------------------------------------------
    //获得
    public void OnUpdateUserInfo(UserDataInfo user, CommonDataCallback cb)
    {
        // Sends the command built by CreateUpdateCommand to the same api/users/info endpoint as
        // OnGetUsersInfo and merges the reply into userDataManager, but does not save the cache.
        string requestContent = user.CreateUpdateCommand();
        StartCoroutine(RequestUsersInfo(requestContent, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                userDataManager.parseDataFromJsonString(request.downloadHandler.text);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }

            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }
        }));
    }

    //更新userinfo数据
    public void onSubmitUserInfo(UserDataInfo targetUsern, string newName, CommonDataCallback cb)
    {
        // The new name is sent first. Only after a 200 reply does targetUsern take the reply and
        // the new name and the user cache get saved, so a failed call leaves the local user
        // unchanged.
        StartCoroutine(RequestUpdateUserInfo(newName, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request)) {
                targetUsern.updateInfo(request.downloadHandler.text, newName);
                m_UserInfoManager.saveCache();
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }
        }));
    }

    //发送修改的用户信息到服务器
    IEnumerator RequestUpdateUserInfo(string newName, NetworkCallback callback)
    {
        //api/users/custom_update
        string cmdStr = "api/users/custom_update";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        UnityWebRequest request = CreatePostRequest(requestStr, UserDataInfo.CreateInfoSumbitCommand(newName));

        yield return request.Send();

        callback(request);
    }

    //更新userinfo数据
    public void onSubmitCustomKeyValue(CommonDataCallback cb)
    {
        // Requires a login, because userDataManager and its loginedUser are used before the
        // request is made. Unlike the other user calls, a 403 here is reported as Error and does
        // not start the login-conflict logout.
        string sCustomContent = userDataManager.loginedUser.CreateCustomKeyValueCommand();
        StartCoroutine(RequestUpdateCustomKeyValue(sCustomContent, delegate (UnityWebRequest request) {
            RequestResult resultCode = RequestResult.Succeed;

            if (IsRequestSucceed(request))
            {
                m_UserInfoManager.saveCache();
            }
            else
            {
                resultCode = RequestResult.Error;
            }

            if (cb != null)
            {
                cb(resultCode);
            }
        }));
    }

    //发送修改的自定义键值对到服务器
    IEnumerator RequestUpdateCustomKeyValue(string content, NetworkCallback callback)
    {
        //api/users/custom_update
        string cmdStr = "api/users/custom_update";

        // Same custom_update endpoint as RequestUpdateUserInfo; only the body differs.
        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        UnityWebRequest request = CreatePostRequest(requestStr, content);

        yield return request.Send();

        callback(request);
    }

    //url:api/users/update_file
    //request: form-data
    //   field=>image


    public void onSubmitUserPortrait(UserDataInfo targetUsern, string portraitFilePath, CommonDataCallback cb)
    {
        // After a 200 reply, targetUsern takes its new portrait from the reply body and the user
        // cache is saved; on failure nothing local changes.
        StartCoroutine(RequestUpdateUserPortrait(portraitFilePath, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (!IsRequestSucceed(request))
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            else
            {
                targetUsern.updatePortrait(request.downloadHandler.text);
                m_UserInfoManager.saveCache();
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }
        }));
    }

    /// <summary>
    /// The image bytes are read through WWW, from a cached URL when GlobalSettings knows one for
    /// this path and otherwise from the local load path GlobalSettings builds for it. The upload is
    /// the multipart form from CreateFileBytePostRequest, and the WWW is disposed after the upload
    /// has completed.
    /// </summary>
    IEnumerator RequestUpdateUserPortrait(string portraitFilePath, NetworkCallback callback)
	{
        string cmdStr = "api/users/update_file";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        // 网络资源获取图片数据
        string wwwUrl = string.Empty;
        bool hasCache = GlobalSettings.getHashCacheWWWUrl(portraitFilePath, ref wwwUrl);

        if (!hasCache)
        {
            wwwUrl = GlobalSettings.getWWWLocalLoadPath(portraitFilePath);
        }
        WWW www = new WWW(wwwUrl);
        yield return www;

        UnityWebRequest request = null;
        byte[] data = null;
        if (string.IsNullOrEmpty(www.error))
        {
            data = www.bytes;
        }
        else
        {
            Debug.LogWarning("WWW Load Portrait File Failed: " + wwwUrl);
        }
        request = CreateFileBytePostRequest(requestStr, data); 

        //end--------------------------------------------------------------------
        yield return request.Send();
        www.Dispose();
        callback(request);
	}

//-----------------------------------------------------------------------------------------
//------------------------【捕获小球state更新】-------------------------------------------------
//-----------------------------------------------------------------------------------------
    //按间隔更新状态相关
    public void UpdateCampaignCaptureBallstate(StickmenCampaign cpn, CaptureBallStateCallback cb)
    {
        // Only outdoor campaigns whose quest node is DM_Capture have a capture-ball state. Any
        // other campaign gets Error with null content synchronously, before this method returns,
        // and on a reply the raw body is passed on for the caller to parse.
        if(cpn.campaignType == StickmenCampaign.CampaignType.Outdoor && 
            cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            StartCoroutine(RequestCampaignCaptureBallState(cpn.campaignUID, delegate (UnityWebRequest request) {
                RequestResult resultCode = RequestResult.Succeed;

                if (!IsRequestSucceed(request))
                {
                    resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                }

                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode, request.downloadHandler.text);
                    }
                }
            }));
        }
        else
        {
            if (cb != null)
            {
                cb(RequestResult.Error, null);
            }
        }
    }

    IEnumerator RequestCampaignCaptureBallState(int cpnUID, NetworkCallback callback)
    {
        //api/campaign / campaignID / current_capture_ball
        string cmdStr = "api/campaign/" + cpnUID + "/current_capture_ball";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    //
    //----------------------------------------------------------------------------------------
    public void setCampaignCaptureBallStateChange(StickmenCampaign cpn, bool toggleState, CaptureBallStateChangeCallback cb)
    {
        // Also requires the logged-in user to be a teacher. toggleState true sends
        // start_capture_ball and false sends reset_capture_ball, and the same toggleState is
        // passed back to cb.
        if (cpn.campaignType == StickmenCampaign.CampaignType.Outdoor &&
            cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture && loginResult.isTeacher)
        {
            StartCoroutine(RequestCampaignCaptureBallStateChange(cpn.campaignUID, toggleState, delegate (UnityWebRequest request) {                
                RequestResult resultCode = RequestResult.Succeed;

                if (!IsRequestSucceed(request))
                {
                    resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                }

                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode, toggleState, request.downloadHandler.text);
                    }
                }
            }));
        }
        else
        {
            if (cb != null)
            {
                cb(RequestResult.Error, toggleState, null);
            }
        }
    }

    IEnumerator RequestCampaignCaptureBallStateChange(int cpnUID, bool toggleState, NetworkCallback callback)
    {
        //api/campaign/water_campaign_uid/reset_capture_ball
        string cmdStr = "api/campaign/" + cpnUID;
        if(toggleState)
        {
            cmdStr += "/start_capture_ball";
        }
        else
        {
            cmdStr += "/reset_capture_ball";
        }       

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        // Both state changes are plain GETs with no body; the path alone selects the action.
        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 
    //----------------------------------------------------------------------------------------
    public void onCancelCaptureBallQuest(StickmenCampaign cpn, CaptureBallStateCallback cb)
    {
        // Uses the same campaign guard as the capture-ball state query and calls
        // unlock_capture_ball. Any other campaign gets Error with null content at once.
        if (cpn.campaignType == StickmenCampaign.CampaignType.Outdoor && cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            StartCoroutine(RequestCancelCaptureBall(cpn.campaignUID, delegate (UnityWebRequest request) {

                RequestResult resultCode = RequestResult.Succeed;

                if (!IsRequestSucceed(request))
                {
                    resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                }

                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode, request.downloadHandler.text);
                    }
                }
            }));
        }
        else
        {
            if (cb != null)
            {
                cb(RequestResult.Error, null);
            }
        }
    }

    IEnumerator RequestCancelCaptureBall(int cpnUID, NetworkCallback callback)
    {
        //api/campaign/water_campaign_uid/unlock_capture_ball
        string cmdStr = "api/campaign/" + cpnUID + "/unlock_capture_ball";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();

        callback(request);
    }

    /////////////////////////////////////////////////////////////
    
    public void onSubmitAnswerForCaptureBall(StickmenCampaign cpn, bool correctAnswer, CaptureBallQuestionProcessCallback cb)
    {
        // Any failure, including a campaign rejected by the guard, reports
        // CaptureBallCheckState.Others. On a 200 reply the state comes from
        // ParseCaptureBallAnswer, and correctAnswer is passed back to cb in every case.
        if (cpn.campaignType == StickmenCampaign.CampaignType.Outdoor && cpn.questNodeType == StickmenCampaign.QuestNodeType.DM_Capture)
        {
            StartCoroutine(RequestSubmitAnswerForCaptureBall(cpn.campaignUID, correctAnswer, delegate (UnityWebRequest request) {

                GameQuestionSet.CaptureBallCheckState resultState = GameQuestionSet.CaptureBallCheckState.Succeed;
                RequestResult resultCode = RequestResult.Succeed;

                // Same test as IsRequestSucceed for a non-null request, written out inline.
                if (request.isError || request.responseCode != 200)
                {
                    resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
                    resultState = GameQuestionSet.CaptureBallCheckState.Others;
                }
                else
                {
                    resultState = GameQuestionSet.ParseCaptureBallAnswer(request.downloadHandler.text);
                }

                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultState, correctAnswer);
                    }
                }
            }));
        }
        else
        {
            if (cb != null)
            {
                cb(GameQuestionSet.CaptureBallCheckState.Others, correctAnswer);
            }
        }
    }

    IEnumerator RequestSubmitAnswerForCaptureBall(int cpnUID, bool correct, NetworkCallback callback)
    {
        //api url
        string cmdStr = "api/campaign/" + cpnUID + "/answer_capture_ball";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        //answer
        JsonData jdata = new JsonData();
        // The body is {"answer": true} or {"answer": false}.
        jdata["answer"] = (correct) ? true : false;
        string content = JsonMapper.ToJson(jdata);
        UnityWebRequest request = CreatePostRequest(requestStr, content);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 
    //----------------------------------------------------------------------------------------
    public void UpdateCampaignPaticipantsMarks(StickmenCampaign cpn, CommonDataCallback cb)
    {
        // Reads the same campaign detail endpoint as loading participants for a campaign without
        // teams, but applies only the marks, through parseParticipantsMarks.
        StartCoroutine(RequestCampaignPaticipantsMarks(cpn.campaignUID, delegate (UnityWebRequest request)
        {
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                cpn.parseParticipantsMarks(request.downloadHandler.text);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;

            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }
        }));
    }

    //----------------------------------------------------------------------------------------
    // 【修改 campaign teamdata 中的号码牌】
    //----------------------------------------------------------------------------------------
    IEnumerator RequestCampaignPaticipantsMarks(int cpnUID, NetworkCallback callback)
    {
        //api/campaign/2/detail
        string cmdStr = "api/campaign/" + cpnUID + "/detail";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();
        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 【修改 campaign teamdata 中的ID】
    //----------------------------------------------------------------------------------------
    public void UpdateCampaignPaticipantsID(StickmenCampaign cpn, CommonDataCallback cb)
    {
        // When parsePaticipantsID accepts the member list, the full participant refresh in
        // OnGetCampaignPaticipantsInfo runs next and reports to cb itself; if the list is
        // rejected, cb gets Error. A 403 starts the login-conflict logout as elsewhere.
        StartCoroutine(RequestUpdateCampaignPaticipantsID(cpn.campaignUID, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                if (cpn.parsePaticipantsID(request.downloadHandler.text))
                {
                    OnGetCampaignPaticipantsInfo(cpn, cb);
                }
                else if (cb != null)
                {
                    cb(RequestResult.Error);
                }
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;

                if (resultCode == RequestResult.LoginConflict)
                {
                    loginConflictUINotify();
                }
                else
                {
                    if (cb != null)
                    {
                        cb(resultCode);
                    }
                }
            }
        }));
    }

    IEnumerator RequestUpdateCampaignPaticipantsID(int CpnID, NetworkCallback callback)
    {
        //api/campaign/57/members
        string cmdStr = "api/campaign/" + CpnID + "/members";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 【Team 队长踢队员】
    //----------------------------------------------------------------------------------------
    public void OnKickTeamMember(CampaignTeam team ,UserDataInfo kickedMember,QuitTeamCallback cb)
    {
        // QuitState is reused for kicks. ParseQuitState reads the remove reply, and Unknown is
        // reported for any failure other than a conflict.
        StartCoroutine(RequestKickTeamMember(team, kickedMember.uid, delegate (UnityWebRequest request) {

            CampaignTeam.QuitState resultState = CampaignTeam.QuitState.Unknown;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                resultState = CampaignTeam.ParseQuitState(request.downloadHandler.text);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultState);
                }
            }
        }));
    }

    IEnumerator RequestKickTeamMember(CampaignTeam team, int memberUID, NetworkCallback callback)
    {
        //api/team/22/remove 
        string cmdStr = "api/team/" + team.participantUID + "/remove";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        // The member to remove travels in the POST body built by the team; the URL names only the
        // team.
        string kickCommandStr = team.createKickMemberCommand(memberUID);
        UnityWebRequest request = CreatePostRequest(requestStr, kickCommandStr);

        yield return request.Send();

        callback(request);
    }



    //----------------------------------------------------------------------------------------
    // 【离开team】
    //----------------------------------------------------------------------------------------
    public void OnQuitCampaignTeam(StickmenCampaign cpn, int teamID, QuitTeamCallback cb)
    {
        // Only teamID goes into the leave URL; the campaign's id is passed to the coroutine but
        // not used there.
        StartCoroutine(RequestQuitCampaignTeam(cpn.campaignUID, teamID, delegate (UnityWebRequest request) {

            CampaignTeam.QuitState resultState = CampaignTeam.QuitState.Unknown;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                resultState = CampaignTeam.ParseQuitState(request.downloadHandler.text);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultState);
                }
            }
        }));
    }

    IEnumerator RequestQuitCampaignTeam(int CpnID, int teamID, NetworkCallback callback)
    {
        //api/team/22/leave
        string cmdStr = "api/team/" + teamID + "/leave";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        UnityWebRequest request = CreateGetRequest(requestStr);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 【创建team】
    //----------------------------------------------------------------------------------------
    public void OnCreateCampaignTeam(StickmenCampaign cpn, string tName, int maxMember, string code, CreateTeamCallback cb)
    {
        // teamID stays -1 unless ParseCreateState sets it through its ref parameter after a 200
        // reply.
        StartCoroutine(RequestCreateCampaignTeam(cpn.campaignUID, tName, maxMember, code,delegate (UnityWebRequest request) {

            int teamID = -1;
            CampaignTeam.CreateState resultState = CampaignTeam.CreateState.Unknown;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                resultState = CampaignTeam.ParseCreateState(request.downloadHandler.text, ref teamID);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultState, teamID);
                }
            }        
        }));
    }

    IEnumerator RequestCreateCampaignTeam(int CpnID, string tName, int maxMember, string code, NetworkCallback callback)
    {
        //api/campaign/22/create_team
        string cmdStr = "api/campaign/" + CpnID + "/create_team";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        //tean的创建命令
        string data = CampaignTeam.CreateCreateCommand(tName, maxMember,code);

        UnityWebRequest request = CreatePostRequest(requestStr, data);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 【加入team】
    //----------------------------------------------------------------------------------------
    public void OnJoinCampaignTeam(StickmenCampaign cpn, CampaignTeam team, string code, JoinCampaignTeamCallback cb)
    {
        // cb receives the parsed state after a 200 reply, TeamDismissed after a 404 and Unknown
        // otherwise. resultCode only serves to detect a 403, which calls loginConflictUINotify
        // instead of cb.
        StartCoroutine(RequestJoinCampaignTeam(cpn, team.participantUID, code, delegate (UnityWebRequest request) {

            CampaignTeam.JoinState resultState = CampaignTeam.JoinState.Unknown;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                resultState = CampaignTeam.ParseJoinState(request.downloadHandler.text);
            }
            if (request.responseCode == 404)
            {
                resultState = CampaignTeam.JoinState.TeamDismissed;
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(team, resultState);
                }
            }
        }));
    }

    IEnumerator RequestJoinCampaignTeam(StickmenCampaign cpn, int teamID, string code, NetworkCallback callback)
    {
        //api/team/22/join
        string cmdStr = "api/team/" + teamID + "/join";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        string data = CampaignTeam.CreateJoinCommand(code);
        UnityWebRequest request = CreatePostRequest(requestStr, data);

        yield return request.Send();

        callback(request);
    }

	//----------------------------------------------------------------------------------------
    // 【获得用户信息】
    //----------------------------------------------------------------------------------------
    public void OnGetUsersInfo(string requestContent, CommonDataCallback cb, CommonDataCallback chainCB=null)
    {
        // Both callbacks receive the same result code, cb first and chainCB second, and neither
        // runs on a login conflict. The parsed users are merged into userDataManager but not saved
        // here.
        StartCoroutine(RequestUsersInfo(requestContent, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                userDataManager.parseDataFromJsonString(request.downloadHandler.text);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }

            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
                if (chainCB != null)
                {
                    chainCB(resultCode);
                }
            }
        }));
    }

	IEnumerator RequestUsersInfo(string requestContent, NetworkCallback callback)
	{
		//url:api/users/info
        
		string cmdStr = "api/users/info";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        // requestContent is posted unchanged; callers build it with
        // CampaignDataSet.ConstructUserListForGetServerInfo or a user command.
        UnityWebRequest request = CreatePostRequest(requestStr, requestContent);

		//--------------------------------------------------------------------
		yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    // 
    //----------------------------------------------------------------------------------------
    public void OnGetAchievementConfigData(AchievementGetCallback callback)
    {
        // content is the raw config body after a 200 reply and null otherwise. A 403 is reported
        // as a plain Error without the login-conflict logout.
        StartCoroutine(RequestAchievementConfig(delegate (UnityWebRequest request) {
            RequestResult resultCode = RequestResult.Succeed;
            string content = null;
            if (IsRequestSucceed(request))
            {
                content = request.downloadHandler.text;
            }
            else
            {
                resultCode = RequestResult.Error;
            }
            callback(resultCode, content);
        }));
    }

    IEnumerator RequestAchievementConfig(NetworkCallback callback)
    {
        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        //api/config/data
        requestStr += "api/config/data";
        UnityWebRequest request = CreateGetRequest(requestStr);

        //--------------------------------------------------------------------
        yield return request.Send();

        callback(request);
    }

    public void OnGetAchievementProgress(CommonCallback callback)
    {
        // The body is passed on without any status check, so the text of an error reply reaches
        // the callback as well.
        StartCoroutine(RequestAchievementProgress(delegate (UnityWebRequest request) {
            string content = null;
            if (request != null)
            {
                content = request.downloadHandler.text;
            }
            callback(content);
        }));
    }

    IEnumerator RequestAchievementProgress(NetworkCallback callback)
    {
        string requestStr = (USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer) + "api/achievement";
        UnityWebRequest request = CreateGetRequest(requestStr);

        //--------------------------------------------------------------------
        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    //
    //----------------------------------------------------------------------------------------
    public void OnGetServerQuestionData(int campaignId, CommonDataCallback  cb)
    {
        // Question data is stored per campaign id through onQuestionDataUpdated. The user id
        // passed along is not used by the request, whose query holds only the campaign id.
        StartCoroutine(RequestServerQuestionData(campaignId, m_LoginResult.userId, delegate (UnityWebRequest request) {

            RequestResult resultCode = RequestResult.Succeed;
            if (!IsRequestSucceed(request))
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            else
            {
                //Campaign Data
                m_CampaignData.onQuestionDataUpdated(campaignId, request.downloadHandler.text);
            }

            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCode);
                }
            }

        }));
    }

    IEnumerator RequestServerQuestionData(int campaignId, int userId, NetworkCallback callback)
    {
        string cmdStr = "api/question?campaign=" + campaignId;

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;
        UnityWebRequest request = CreateGetRequest(requestStr);

        //--------------------------------------------------------------------
        yield return request.Send();
        
        callback(request);
    }

    /// <summary>
    /// On failure cb gets ServerCheckState.ErrorState with a left time of -1. On success both
    /// values come from ParseServerCheckResult.
    /// </summary>
    public void OnServerCheckQuestionAnswer(int question_id,bool answer, QuestionAnswerCheckCallback cb )
    {
        StartCoroutine(RequestServerCheckQuestionAnswer(question_id,answer,delegate (UnityWebRequest request) {
            int campaignLeftTime = -1;
            GameQuestionSet.ServerCheckState resultCheck = GameQuestionSet.ServerCheckState.ErrorState;
            RequestResult resultCode = RequestResult.Succeed;
            if (IsRequestSucceed(request))
            {
                resultCheck = GameQuestionSet.ParseServerCheckResult(request.downloadHandler.text, out campaignLeftTime);
            }
            else
            {
                resultCode = (IsRequestLoginKickOut(request)) ? RequestResult.LoginConflict : RequestResult.Error;
            }
            if (resultCode == RequestResult.LoginConflict)
            {
                loginConflictUINotify();
            }
            else
            {
                if (cb != null)
                {
                    cb(resultCheck, campaignLeftTime);
                }
            }           
        }));
    }

    IEnumerator RequestServerCheckQuestionAnswer(int quest_id,bool answer,NetworkCallback callback)
    {
        //api/question/2/answer
        string cmdStr = "api/question/" + quest_id + "/answer";

        string requestStr = USE_TRANSFER_SERVER ? m_TransferServer : m_LogicServer;
        requestStr += cmdStr;

        JsonData jdata = new JsonData();
        // The key name comes from SolvatiaServerJsonKey, so the body changes if that constant
        // does.
        string ansStr = SolvatiaServerJsonKey.QuestSubmit.SUBMIT_ANSWER;
        //request data === {"answer": true}
        jdata[ansStr] = (answer) ? true : false;

        string data = JsonMapper.ToJson(jdata);
        UnityWebRequest request = CreatePostRequest(requestStr, data);

        yield return request.Send();

        callback(request);
    }

    //----------------------------------------------------------------------------------------
    //学校信息
    IEnumerator RequestSchoolInfo(string schoolName, NetworkCallback callback)
    {
        // In transfer mode the GET is wrapped in a POST envelope that names the method, API path
        // and session tokens. Direct mode sends a plain GET whose session travels in the headers
        // from CreateGetRequest. The scan and comment requests below have the same two-branch
        // shape.
        UnityWebRequest request = null;

        if (USE_TRANSFER_SERVER)
        {
            string data = "{\"type\":\"GET\",\"api\":\"api/school/" + schoolName + "\",\"data\":{},\"session_id\":\"" + m_LoginResult.sessionId + "\",\"csrf_token\":\"" + m_LoginResult.csrftoken + "\"}";
            print(data);
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/school/" + schoolName;
            request = CreateGetRequest(url);
        }
        //--------------------------------------------------------------------
        yield return request.Send();

        if (callback != null)
        {
            callback(request);
        }
    }

    IEnumerator RequestScanInfo(NetworkCallback callback)
	{
		UnityWebRequest request = null;

        if (USE_TRANSFER_SERVER)
        {
            string data = "{\"type\":\"GET\",\"api\":\"api/ar\",\"data\":{},\"session_id\":\"" + m_LoginResult.sessionId + "\",\"csrf_token\":\"" + m_LoginResult.csrftoken + "\"}";
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/ar";
            request = CreateGetRequest(url);
        }
		//--------------------------------------------------------------------
		yield return request.Send();

		if (callback != null)
		{
			callback(request);
		}
	}

	IEnumerator RequestBarrageInfo(int videoId, NetworkCallback callback)
	{
		UnityWebRequest request = null;

        if (USE_TRANSFER_SERVER)
        {
            string data = "{\"type\":\"GET\",\"api\":\"api/ar/" + videoId + "/comment\",\"data\":{},\"session_id\":\"" + m_LoginResult.sessionId + "\",\"csrf_token\":\"" + m_LoginResult.csrftoken + "\"}";
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/ar/" + videoId + "/comment";
            request = CreateGetRequest(url);
        }
		//--------------------------------------------------------------------
		yield return request.Send();

		if (callback != null)
		{
			callback(request);
		}
	}

	IEnumerator RequestSendBarrage(int scanId, string text, NetworkCallback callback)
	{
		UnityWebRequest request = null;

        if (USE_TRANSFER_SERVER)
        {
            // The comment text is escaped by JsonMapper.ToJson, and the empty custom object is
            // sent in both modes.
            string data = "{\"type\":\"POST\",\"api\":\"api/ar/" + scanId + "/comment\",\"data\":{\"text\":" + JsonMapper.ToJson(text) + ",\"custom\":{}},\"session_id\":\"" + m_LoginResult.sessionId + "\",\"csrf_token\":\"" + m_LoginResult.csrftoken + "\"}";
            request = CreatePostRequest(m_TransferServer, data);
        }
        else
        {
            string url = m_LogicServer + "api/ar/" + scanId + "/comment";
            string data = "{\"text\":" + JsonMapper.ToJson(text) + ",\"custom\":{}}";
            request = CreatePostRequest(url, data);
        }
		//--------------------------------------------------------------------
		yield return request.Send();

		if (callback != null)
		{
			callback(request);
		}
	}

    //--------------------------------------------------------------------
    // 网络通信
    //--------------------------------------------------------------------
	UnityWebRequest CreateGetRequest(string url)
	{
		// Headers are read from m_LoginResult when the request is created, so a request built
		// before a login or logout carries the tokens that were current then. It sends the cookie
		// string that ParseLoginResult built from sessionid and csrftoken, plus the token again in
		// X-csrftoken.
		UnityWebRequest request = UnityWebRequest.Get(url);
		request.SetRequestHeader("Content-Type", "application/json");
		request.SetRequestHeader("Cookie", m_LoginResult.cookie);
		request.SetRequestHeader("X-csrftoken", m_LoginResult.csrftoken);
        return request;
    }

    UnityWebRequest CreatePostRequest(string url, string data)
	{
		// The raw UnityWebRequest constructor attaches no download handler, so
		// DownloadHandlerBuffer is added here; without it downloadHandler would be null and every
		// read of downloadHandler.text would throw. The body is sent as the UTF-8 bytes of data.
		UnityWebRequest request = new UnityWebRequest(url, "POST");
		request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
        request.downloadHandler = new DownloadHandlerBuffer();
		request.SetRequestHeader("Content-Type", "application/json");
		request.SetRequestHeader("Cookie", m_LoginResult.cookie);
		request.SetRequestHeader("X-csrftoken", m_LoginResult.csrftoken);
		
		return request;
    }

	UnityWebRequest CreateFileBytePostRequest(string url, byte[] bytes)
	{
		// No Content-Type is set here because UnityWebRequest.Post takes the multipart/form-data
		// type, with its boundary, from the WWWForm. The bytes go in the form field "image".
		WWWForm upForm = new WWWForm();
		upForm.AddBinaryData("image", bytes);
		UnityWebRequest request = UnityWebRequest.Post(url, upForm);
		request.SetRequestHeader("Cookie", m_LoginResult.cookie);
		request.SetRequestHeader("X-csrftoken", m_LoginResult.csrftoken);
		return request;
	}

	/// <summary>
	/// Runs on the worker thread inside the BeginGetRequestStream callback; closing the stream
	/// completes the request body before GetResponse is called.
	/// </summary>
	void handleHttpRequest(HttpWebRequest request, string requestData)
	{
		// end the stream request operation
		Stream postStream = request.GetRequestStream();

		//写入Post内容。   
		Byte[] bytes = Encoding.UTF8.GetBytes(requestData);
		postStream.Write(bytes, 0, bytes.Length);
		postStream.Close();
		postStream.Dispose();
	}

	void CreateFolderIfNotExist(string path)
	{
		// Takes everything before the last slash as the folder, and CreateDirectory also creates
		// any missing parent folders. Paths from GetLocalPath and GetLocalCampaignPath always
		// contain a slash, since both join their parts with "/".
		string folder = path;
		int lastPos = folder.LastIndexOf("/");
		folder = folder.Substring(0, lastPos);
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
	}

    //============================================================

    void ParseLoginResult(string username, string password, string tokenHeader, string dataStr)
	{
		// Extracts tokens from raw Set-Cookie text: sessionid from its first occurrence and
		// csrftoken from its last, each value ending at the next semicolon. "csrftoken=abc;
		// Path=/, sessionid=xyz; HttpOnly" gives sessionId "xyz", csrftoken "abc" and the cookie
		// "sessionid=xyz; csrftoken=abc". With no header, the previous tokens are kept.
		if (!string.IsNullOrEmpty(tokenHeader))
		{
			string tokenKey = "sessionid=";
			int sessionIdLength = tokenKey.Length;
			int sessionPos = tokenHeader.IndexOf(tokenKey);
			int sessionEndPos = 0;
			if (sessionPos != -1)
			{
				sessionPos = sessionPos + sessionIdLength;
				sessionEndPos = tokenHeader.IndexOf(';',sessionPos);
				m_LoginResult.sessionId = tokenHeader.Substring(sessionPos, sessionEndPos - sessionPos);
			}

			tokenKey = "csrftoken=";
			int csrfIdLength = tokenKey.Length;
			int csrfPos = tokenHeader.LastIndexOf(tokenKey);
			int csrfEndPos = 0;
			if (csrfPos != -1)
			{
				csrfPos = csrfPos + csrfIdLength;
				csrfEndPos = tokenHeader.IndexOf(';', csrfPos);
				m_LoginResult.csrftoken = tokenHeader.Substring(csrfPos, csrfEndPos- csrfPos);
			}

			// The cookie is rebuilt from both tokens whenever a header is present, so a header
			// that lacks one of them reuses that token's previous value.
			m_LoginResult.cookie = "sessionid="+ m_LoginResult.sessionId+"; " +"csrftoken="+ m_LoginResult.csrftoken;
		}

        // User-level setup runs only when LoginUtils parses the body and gives a positive userId.
        // Otherwise the managers keep their previous values, which are null after a logout.
        if (LoginUtils.ParseFromJsonString(dataStr,ref m_LoginResult)&&  m_LoginResult.userId>0)
        {
            // A new manager is loaded from its cache and then given the current user; a failure to
            // build that user is only logged.
            m_UserInfoManager = new UsersDataManager();
            m_UserInfoManager.loadFromCache();
            if (!m_UserInfoManager.constructCurrentUserDataInfo(m_LoginResult.userId, m_LoginResult.schoolId,
                m_LoginResult.nickname, m_LoginResult.school, string.Empty, m_LoginResult.customKeyValue))
            {
                Debug.LogWarning("Error data set of user id & school id.");
            }

            //username & password warping
            m_CookieCache.user_name = username;
            m_CookieCache.password = password;
			string cookieJson = JsonUtility.ToJson(m_CookieCache);
			GlobalSettings.SaveCookieData(cookieJson);

            //user info & campaign data loading/initialization
            m_UserLocalCache.tryLoadUserCache(loginResult.userId, loginResult.schoolId);
            //campaign data
            m_CampaignData = new CampaignDataSet(loginResult.schoolId);
            m_CampaignData.loadCampaignCache();

            // User 42 at school 7, for example, gives the account "U_42" and the game server
            // "S_7".
            TDGAAccount account = TDGAAccount.SetAccount("U_" + loginResult.userId);
            account.SetGameServer("S_" + loginResult.schoolId);
        }
    }

    public delegate void LoadingProgressCallback(float t);
    public delegate void ResourceDownloadCallback(RequestResult downloadResult);
    public delegate void LogoDownloaCallback(Texture2D tex);

    public void RequestDownloadSchoolLogoFile(LogoDownloaCallback cb)
    {
        if(schoolInfo == null || string.IsNullOrEmpty( schoolInfo.logoFile))
        {
            cb(null);
        }
        else
        {
            DownloadResource(schoolInfo.logoFile, 
            delegate (bool bSuccess, string path, WWW www) {
                if (bSuccess)
                {
                    cb(www.texture);
                }
                else
                {
                    cb(null);
                }
            },
            null);
        }
    }

    //远程资源下与本地分离，本地读取资源使用的filePath是本地磁盘绝对路径
    //upload: portraitFile -->local absoultpath
    //other  : campaignportraitUrl-->remoteURL
    public delegate void onSpriteLoad(Sprite spr);
    /// <summary>
    /// Starts the coroutine and returns at once; cb runs later with the sprite, or with null on
    /// failure.
    /// </summary>
    public void asyncLoadSprite(onSpriteLoad cb, string portraitUrl, bool local)
    {
        StartCoroutine(wwwLoadSprite(cb, portraitUrl, local));
    }

    IEnumerator wwwLoadSprite(onSpriteLoad cb, string portraitUrl, bool local)
    {
        Sprite spr = null;
        string wwwUrl = null;
        // A URL that GlobalSettings already caches for this path takes priority over both the
        // local and the remote form.
        bool hasCache = GlobalSettings.getHashCacheWWWUrl(portraitUrl, ref wwwUrl);

        if (!hasCache)
        {
            wwwUrl = (local) ? GlobalSettings.getWWWLocalLoadPath(portraitUrl) : portraitUrl;
        }
        WWW www = new WWW(wwwUrl);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            // The sprite spans the whole texture with its pivot at the centre. On a load error spr
            // stays null and cb still runs.
            spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        www.Dispose();
        cb(spr);
    }

    /// <summary>
    /// Only status 200 counts, so a 201 or 204 reply is treated as a failure. isError covers
    /// transport errors, not HTTP status, which is why the status code is checked separately.
    /// </summary>
    static bool IsRequestSucceed(UnityWebRequest req)
    {
        int REQUEST_SUCCEED = 200;
        return (req != null && (!req.isError) && (req.responseCode == REQUEST_SUCCEED));
    }

    /// <summary>
    /// True for a completed reply with status 403. Callers test it only after IsRequestSucceed has
    /// failed, to split conflicts from other errors.
    /// </summary>
    static bool IsRequestLoginKickOut(UnityWebRequest req)
    {
        int REQUEST_KICK_OUT = 403;
        return (req != null && (!req.isError) && (req.responseCode == REQUEST_KICK_OUT));
    }

    /// <summary>
    /// Error and LoginConflict take the implicit values 1 and 2 after Succeed = 0.
    /// </summary>
    public enum RequestResult
    {
        Unknwon = -1,
        Succeed = 0,
        Error,
        LoginConflict,
    }

    /// <summary>
    /// Response to a 403: PassiveUserLogout clears all session data locally without calling the
    /// server, and the OnLoginConflict game event is then sent to the UI. The calling handlers skip
    /// their own callback afterwards, so this event is the only notice.
    /// </summary>
    private void loginConflictUINotify()
    {
        //login kick out handle
        GlobalSettings.AutoLogin = false;
        this.PassiveUserLogout();
        DoozyUI.UIManager.SendGameEvent("OnLoginConflict");
    }

   public delegate void CommonCallback(string content);
   /// <summary>
   /// Carries only the outcome; the data itself has already been stored in the shared managers when
   /// it is called.
   /// </summary>
   public delegate void CommonDataCallback(RequestResult resultCode);
   //join一个campaign返回的类型
    public delegate void JoinCampaignCallback(StickmenCampaign.JoinState state, int campaignleftTime, int timeToStart);
    public delegate void UpdateTeamInfoCallback(RequestResult result, CampaignTeam team);
    public delegate void CreateTeamCallback(CampaignTeam.CreateState state, int teamID);
    public delegate void JoinCampaignTeamCallback(CampaignTeam team, CampaignTeam.JoinState state);
    public delegate void QuitTeamCallback(CampaignTeam.QuitState state);
    public delegate void QuestionAnswerCheckCallback(GameQuestionSet.ServerCheckState state, int campaignLeftTime);

    //campaign发生捕获时rpc类型
    public delegate void CaptureBallQuestionProcessCallback(GameQuestionSet.CaptureBallCheckState state,bool correct);
    /// <summary>
    /// content is the raw reply body, or null when the campaign guard rejected the call.
    /// </summary>
    public delegate void CaptureBallStateCallback(RequestResult resultCode, string content);
    public delegate void CaptureBallStateChangeCallback(RequestResult resultCode,bool toggleStage, string content);
}
