/*
 * Identifies what a camera snapshot shows by using a cloud image classifier, gated by a usage
 * check on the app's own server. A capture request stops the camera and subscribes to
 * imageCapture's nextRenderImg callback. The frame it delivers is copied into cachedImage and
 * handed to the doPlantRecognize coroutine. That coroutine fetches a key, posts it with the school
 * and user for approval, and only on a valid state sends a JPEG to the classifier and shows the
 * top keyword. Each failure becomes a DoozyUI game event that OnGameEvent turns into a
 * notification, and inPlantProcessing blocks overlapping runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Net;
using System.Text;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using Baidu.Aip.ImageClassify;
using Newtonsoft.Json.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

#region Debug-Function Attribute - Just For Testing Plant Recognizing Function
/// <summary>
/// For debug attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class DebugPlantRecognizerAttribute : Attribute
{
    public DebugPlantRecognizerAttribute()
    {
    }
}
#endregion

public class PlantRecognizer : MonoBehaviour
{
    /// <summary>
    /// Both paths are appended directly to serverAddress, so serverAddress must end with a slash.
    /// </summary>
    public static readonly string SERVER_CMD_GET_RANDOM_KEY = "randomstr";
    public static readonly string SERVER_CMD_POST_CHECK = @"api/matchstickmen/useonce";

    /// <summary>
    /// The keyword, root and score fields of one entry in the classifier's result array.
    /// </summary>
    protected class PlantUnit
    {
        public string keyword;
        public string root;
        public float score;
    } 

    [Header("Server Config")]
    public string serverAddress;

    [Header("Baidu ID")]
    public string APP_ID = "YOUR_APP_ID";
    public string API_KEY = "YOUR_API_KEY";
    public string SECRET_KEY = "YOUR_SECRET_KEY";

    //for server
    protected PlantRecognizeDataHandler m_ServerDataHandler;
    /// <summary>
    /// Cleared at the start of each run so that a failed key fetch never reuses the previous key.
    /// </summary>
    protected string m_RequestRandomKey;

    //for plant recognition
    [Space(5)]
    [Header("Plant Recognization")]
    public Texture2D cachedImage;
    /// <summary>
    /// True from the start of a capture until onRecognizeFinished; it stops a second capture or
    /// recognition from starting while one is running.
    /// </summary>
    private bool inPlantProcessing = false;

    public PhotoCamAssist imageCapture;
    //For UI control
    public Image uiImgPreview;
    public Text uiTxtPlantName;
    public string strCaptureHint;
    public string strInRecoganizing;
    public string strContinueHint;
    public Text uiTxtPhotoHint;
    public Image uiBtnCapture;

    //For Baidu SDK
    protected Baidu.Aip.ImageClassify.ImageClassify client;

    //For sorted result
    protected List<PlantUnit> mPlantList = new List<PlantUnit>();
    /// <summary>
    /// One cached yield instruction reused for every wait, which avoids an allocation per frame.
    /// </summary>
    private WaitForEndOfFrame WaitFrame = new WaitForEndOfFrame();

    private void Awake()
    {
        // send talking data when plant recog scene is enabled
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // Requires StickmenNetwork to hold a login result already; the event value is S_ plus the
        // school id, for example S_42 for school 42.
        int schoolId = StickmenNetwork.Instance.loginResult.schoolId;
        eventData.Add(StickmenTalkingDataUtils.CustomEvent.Plant.ToString(), "S_" + schoolId);
        TalkingDataGA.OnEvent(StickmenTalkingDataUtils.CustomEvent.Plant.ToString(), eventData);

        // accept only valid server certificates
        m_ServerDataHandler = new PlantRecognizeDataHandler();
        ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        };
        // The preview and the plant name stay hidden until a capture and a result fill them.
        if (uiImgPreview)
        {
            uiImgPreview.enabled = false;
        }

        if (uiTxtPlantName)
        {
            uiTxtPlantName.enabled = false;
        }
    }

    /// <summary>
    /// Capture current frame
    /// </summary>
    public void doCapturePlantImageStart()
    {
        // Ignored while a run is in progress; without imageCapture nothing happens and the flag
        // stays false.
        if (inPlantProcessing)
        {
            return;
        }

        if (imageCapture)
        {
            if (uiTxtPhotoHint)
            {
                // The hint switches to the in-progress text, and the capture button stays disabled
                // until resetUI.
                uiTxtPhotoHint.text = strInRecoganizing;
            }

            if (uiBtnCapture)
            {
                uiBtnCapture.enabled = false;
            }

            inPlantProcessing = true;
            // Screenshot
            toggleCamera(true);
            // doCapturePlantImageFinish runs when the next frame arrives, and by then the flag is
            // already true.
            imageCapture.nextRenderImg += doCapturePlantImageFinish;
        }
    }

    void doCapturePlantImageFinish(RenderTexture tex)
    {
        if (tex)
        {
            // A fresh RGB24 texture sized to the frame replaces any earlier cachedImage; this is
            // the image the recognizer later encodes.
            cachedImage = new Texture2D(tex.width, tex.height, TextureFormat.RGB24, false);
            // ReadPixels reads the active render texture, so the captured frame is made active.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = tex;
            cachedImage.ReadPixels(new UnityEngine.Rect(0,0, tex.width, tex.height), 0, 0);
            // Puts back the previous active texture so that other rendering is not left reading
            // from the captured one.
            RenderTexture.active = previous;
            //preview it
            if (uiImgPreview)
            {
                uiImgPreview.enabled = true;
            }

            // Next
            doAsyncPlantRecognization(false);
        }
    }

    /// <summary>
    /// The attribute only tags this method; a direct call relies on an image already held in
    /// cachedImage.
    /// </summary>
    [DebugPlantRecognizer]
    public void doAsyncPlantRecognization(bool debugTest=true)
    {
        // On the capture path, debugTest is false and inPlantProcessing is already true, so the
        // run proceeds. A direct call with the default of true proceeds only when idle and then
        // sets the flag itself. A direct call made during a run is refused.
        var enableAsyncRoute = debugTest ? !inPlantProcessing : inPlantProcessing;
        if (cachedImage != null && enableAsyncRoute)
        {
            this.inPlantProcessing = true;
            // Started by name, so the coroutine must keep the name doPlantRecognize.
            StartCoroutine("doPlantRecognize");
        }
    }

    IEnumerator doPlantRecognize()
    {
        // save device random string first
        m_RequestRandomKey = null;
        UnityWebRequest getRandom = UnityWebRequest.Get(this.serverAddress + SERVER_CMD_GET_RANDOM_KEY);
        // Polled at each end of frame until the request finishes; the reply text then goes to
        // checkServerAuthority.
        AsyncOperation op = getRandom.Send();
        while (!(op.isDone))
        {
            yield return WaitFrame;
        }

        // The handler turns the server reply into the key, and a null or empty key is treated as
        // having no connection.
        m_RequestRandomKey = m_ServerDataHandler.checkServerAuthority(getRandom.downloadHandler.text);
        // Disposed right after its text is read, because nothing later uses this request.
        getRandom.Dispose();
        if (string.IsNullOrEmpty(m_RequestRandomKey))
        {
            DoozyUI.UIManager.SendGameEvent("CannotConnectToServer");
            onRecognizeFinished();
            yield break;
        }

        // construct json string for post
        string requestStr = m_ServerDataHandler.consrtuctRequestCommandString(
            StickmenNetwork.Instance.loginResult.schoolId, m_RequestRandomKey,
            StickmenNetwork.Instance.cookieCache.user_name);

        // The string argument to Post is form data that the raw upload handler below replaces, so
        // only the UTF-8 JSON body is sent.
        UnityWebRequest postRequest = UnityWebRequest.Post(this.serverAddress + SERVER_CMD_POST_CHECK, UnityWebRequest.kHttpVerbPOST);
        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(requestStr);
        postRequest.uploadHandler = (UploadHandler)new UploadHandlerRaw(bodyRaw);
        postRequest.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer();
        postRequest.SetRequestHeader("Content-type", "application/json");

        AsyncOperation postOp = postRequest.Send();
        while(!(postOp.isDone))
        {
            yield return WaitFrame;
        }

        // get result from server
        PlantRecognizeDataHandler.VerifyResult verifyResult = m_ServerDataHandler.getServiceState(postRequest.downloadHandler.text);
        postRequest.Dispose();
        // Any state other than Valid ends the run here, and the classifier is not called. The
        // event names sent must match the case labels in OnGameEvent exactly, spelling included.
        if (verifyResult.m_ServiceState != PlantRecognizeDataHandler.ServiceState.Valid)
        {
            switch (verifyResult.m_ServiceState)
            {
                case PlantRecognizeDataHandler.ServiceState.Banned:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogBanned");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.ExceedLimit:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogExceed");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.Expired:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogExpired");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.Unknown:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogUnknwon");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.NotAvailable:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogNotAvailable");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.IdNotExist:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogIdNotExist");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.IllegalRequest:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogIllegal");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.SignVerifyFailed:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogSignVerifyFail");
                    }
                    break;
                case PlantRecognizeDataHandler.ServiceState.KeyUnpair:
                    {
                        DoozyUI.UIManager.SendGameEvent("PlantRecogKeyUnpair");
                    }
                    break;
                // States without their own case fall back to the generic NoResult notification.
                default:
                    DoozyUI.UIManager.SendGameEvent("NoResult");
                    break;
            }

            onRecognizeFinished();
            yield break;
        }

        Debug.Log(" - Start Plant Check - ");
        // The client is built once per component and reused on later runs.
        if (client == null)
        {
            client = new Baidu.Aip.ImageClassify.ImageClassify(API_KEY, SECRET_KEY);
            client.Timeout = 6000;  // timeout: 6 sec
        }

        // wait for next frame
        yield return WaitFrame;

        // find
        byte[] imgData = cachedImage.EncodeToJPG();
        // A null encoding is reported as a capture error instead of being sent.
        if (imgData != null)
        {
            try
            {
                // This call runs synchronously inside the coroutine, so the frame stalls until the
                // reply arrives or the timeout passes.
                JObject res = client.AdvancedGeneral(imgData);
                // Cleared only after the reply arrives; if the call throws, the list keeps the
                // previous run's entries.
                this.mPlantList.Clear();
                JToken result = res.SelectToken("result");
                if (res != null && result != null)
                {
                    JArray plantList = result as JArray;
                    if (plantList != null)
                    {
                        int length = plantList.Count;
                        // Each entry needs keyword, root and score. A missing field makes
                        // SelectToken return null and the ToObject call throw, which lands in the
                        // catch as RecognizeError.
                        for (int i = 0; i < length; ++i)
                        {
                            PlantUnit unit = new PlantUnit();
                            unit.keyword = plantList[i].SelectToken("keyword").ToObject<string>();
                            unit.root = plantList[i].SelectToken("root").ToObject<string>();
                            unit.score = plantList[i].SelectToken("score").ToObject<float>();
                            mPlantList.Add(unit);
                        }
                    }
                }

                // for sorted
                if (mPlantList.Count > 0)
                {
                    // The first entry is shown in the order the service returned it, because the
                    // list is not sorted here.
                    if (uiTxtPlantName)
                    {
                        uiTxtPlantName.text = mPlantList[0].keyword;
                        uiTxtPlantName.enabled = true;
                    }
                }
                else
                {
                    DoozyUI.UIManager.SendGameEvent("NoResult");
                }

            }
            catch (Exception ex)
            {
                // Any exception from the request or from parsing is logged and shown as a
                // recognition error.
                Debug.LogWarning("Plant Check Exception:" + ex.Message);

                DoozyUI.UIManager.SendGameEvent("RecognizeError");
            }
        }
        else
        {
            DoozyUI.UIManager.SendGameEvent("CaptureError");
        }

        // Reached after success, an empty result, a caught exception or a failed encoding.
        onRecognizeFinished();
    }

    /// <summary>
    /// Leaves the capture button disabled and the camera stopped; resetUI re-enables them for the
    /// next capture.
    /// </summary>
    void onRecognizeFinished()
    {
        if (uiTxtPhotoHint)
        {
            uiTxtPhotoHint.text = strContinueHint;
        }

        this.inPlantProcessing = false;
    }

    /* UI onclick */
    public void resetUI()
    {
        if (uiImgPreview)
        {
            uiImgPreview.enabled = false;
            uiImgPreview.sprite = null;
        }
        if (uiTxtPlantName)
        {
            uiTxtPlantName.enabled = false;
        }

        //reset
        if (uiTxtPhotoHint)
        {
            uiTxtPhotoHint.text = strCaptureHint;
            uiTxtPhotoHint.enabled = true;
        }

        if (uiBtnCapture)
        {
            uiBtnCapture.enabled = true;
        }

        // Restarts the camera device that the capture stopped.
        toggleCamera(false);
    }

    //Control QCar capturing
    private void toggleCamera(bool freeze)
    {
        // true stops the Vuforia camera device, and false starts it again.
        if (freeze)
        {
            Vuforia.CameraDevice.Instance.Stop();
        }
        else
        {
            Vuforia.CameraDevice.Instance.Start();
        }
    }

    /// <summary>
    /// UI game event
    /// </summary>
    /// <param name="content"></param>
    public void OnGameEvent(string content)
    {
        // Maps each event name sent by doPlantRecognize to a fixed notification, and unknown names
        // do nothing.
        switch (content)
        {
            case "CannotConnectToServer":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "无法连接服务器", null);
                }
                break;
            case "PlantRecogBanned":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "服务已停用", null);
                }
                break;
            case "PlantRecogExceed":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "识别数已达上限", null);
                }
                break;
            case "PlantRecogExpired":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "服务已过期", null);
                }
                break;
            case "PlantRecogUnknwon":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "发起识别错误", null);
                }
                break;
            case "PlantRecogNotAvailable":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "服务未生效", null);
                }
                break;
            case "PlantRecogIdNotExist":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "账户不存在", null);
                }
                break;
            case "PlantRecogIllegal":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "非法请求", null);
                }
                break;
            case "PlantRecogSignVerifyFail":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "签名验证错误", null);
                }
                break;
            case "PlantRecogKeyUnpair":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "校验错误，请检查网络并稍后重试", null);
                }
                break;
            case "RecognizeError":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "识别解析错误", null);
                }
                break;
            case "CaptureError":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "图片抓取失败", null);
                }
                break;
            case "NoResult":
                {
                    DoozyUI.UIManager.ShowNotification("StickmenNotification", 5, false, string.Empty, // header
                    "无效识别", null);
                }
                break;
            default:
                break;
        }
    }
}
