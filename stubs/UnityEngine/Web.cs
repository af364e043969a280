// Stand-in for the Unity engine's web access (UnityEngine.WWW, WWWForm and UnityEngine.Networking):
// real HTTP through HttpClient, and file: URLs read from disk. A request runs in the background and
// is done when its answer has come; coroutines wait for it as Unity's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine {

    public class AsyncOperation : YieldInstruction {
        internal Func<bool> m_Check;
        internal bool m_Done;
        public bool isDone { get { return m_Done || (m_Check != null && m_Check()); } internal set { m_Done = value; } }
        /// <summary>
        /// The requests in this stub never set progress, so their operations report 0 throughout;
        /// Unity's reach 1 when done.
        /// </summary>
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal class HttpAnswer {
        public long code;
        public byte[] bytes = new byte[0];
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string error;

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });

        public static async Task<HttpAnswer> Send(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType) {
            HttpAnswer answer = new HttpAnswer();
            try {
                if (url.StartsWith("file:")) { // as Unity reads them: "file:" + path, with any number of slashes
                    string path = url.Substring(5).TrimStart('/');
                    answer.bytes = File.ReadAllBytes(Path.IsPathRooted(path) ? path : "/" + path);
                    answer.code = 200;
                    return answer;
                }
                Uri uri = new Uri(url);
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null) {
                    message.Content = new ByteArrayContent(body);
                    if (contentType != null) {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                }
                foreach (KeyValuePair<string, string> h in headers.Where(x => !x.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))) {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(message)) {
                    answer.code = (long)response.StatusCode;
                    answer.bytes = await response.Content.ReadAsByteArrayAsync();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers)) {
                        answer.headers[h.Key] = string.Join(", ", h.Value);
                    }
                }
            } catch (Exception e) {
                answer.error = e.GetBaseException().Message;
            }
            return answer;
        }
    }

    public class WWWForm {
        readonly List<(string name, byte[] data, string fileName, string mime)> m_Fields = new List<(string, byte[], string, string)>();
        readonly string m_Boundary = "----StickmenFormBoundary" + Guid.NewGuid().ToString("N");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream") {
            m_Fields.Add((fieldName, contents ?? new byte[0], fileName, mimeType));
        }
        public string contentType { get { return "multipart/form-data; boundary=" + m_Boundary; } }
        public byte[] data {
            get {
                MemoryStream s = new MemoryStream();
                foreach (var f in m_Fields) {
                    string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\""
                        + (f.fileName != null ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n";
                    s.Write(Encoding.UTF8.GetBytes(head));
                    s.Write(f.data);
                    s.Write(Encoding.UTF8.GetBytes("\r\n"));
                }
                s.Write(Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n"));
                return s.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable {
        readonly Task<HttpAnswer> m_Task;
        Texture2D m_Texture;

        public WWW(string url) {
            this.url = url;
            m_Task = HttpAnswer.Send("GET", url, new Dictionary<string, string>(), null, null);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Only 0 or 1 here; Unity's WWW reports fractional download progress.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
        HttpAnswer Answer { get { return m_Task.Result; } }
        public string error { get { return Answer.error ?? (Answer.code >= 400 ? Answer.code + " Error" : null); } }
        public byte[] bytes { get { return Answer.bytes; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture {
            get {
                if (m_Texture == null && error == null) {
                    m_Texture = new Texture2D(2, 2) { name = url };
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }
        /// <summary>
        /// Empty here, so the request keeps running; Unity's Dispose aborts an unfinished WWW and
        /// frees it.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking {

    public class DownloadHandler {
        internal byte[] m_Data = new byte[0];
        public byte[] data { get { return m_Data; } }
        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler {
        internal byte[] m_Data;
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequest : IDisposable {
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbGET = "GET";
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<HttpAnswer> m_Task;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri) {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }
        public static UnityWebRequest Post(string uri, string postData) {
            byte[] body = Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""));
            return new UnityWebRequest(uri, kHttpVerbPOST) {
                uploadHandler = new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" }, downloadHandler = new DownloadHandlerBuffer()
            };
        }
        public static UnityWebRequest Post(string uri, WWWForm formData) {
            return new UnityWebRequest(uri, kHttpVerbPOST) {
                uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.contentType }, downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public AsyncOperation Send() {
            string type = m_Headers.TryGetValue("Content-Type", out string t) ? t : uploadHandler?.contentType;
            m_Task = HttpAnswer.Send(method, url, m_Headers, uploadHandler?.m_Data, type);
            return new AsyncOperation { m_Check = () => isDone };
        }

        public bool isDone {
            get {
                if (m_Task == null || !m_Task.IsCompleted) {
                    return false;
                }
                if (downloadHandler != null) {
                    downloadHandler.m_Data = m_Task.Result.bytes;
                }
                return true;
            }
        }
        public bool isError { get { return isDone && m_Task.Result.error != null; } }
        public bool isNetworkError { get { return isError; } }
        public string error { get { return isDone ? m_Task.Result.error ?? (responseCode >= 400 ? "HTTP/1.1 " + responseCode : null) : null; } }
        public long responseCode { get { return isDone ? m_Task.Result.code : -1; } }
        /// <summary>
        /// Empty here; Unity's Dispose aborts a running request and frees its native resources.
        /// </summary>
        public void Dispose() { }
    }
}
