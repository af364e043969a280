// Stand-in for the game's server and the plant licence service: an HttpListener on 127.0.0.1 that
// answers every endpoint StickmenNetwork and PlantRecognizer call, computed from the request and
// ServerState, and serves files/ (placeholder art, AR datasets, videos) and uploaded portraits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StickmenServer {
    public class FakeServer {
        class Res {
            public int Status = 200;
            public object Body;
            public string Type = "application/json";
        }

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        HttpListener listener;
        string filesDir;

        public ServerState State { get; private set; }
        /// <summary>"http://127.0.0.1:PORT/", what StickmenNetwork.m_LogicServer is set to.</summary>
        public string BaseUrl { get; private set; }
        /// <summary>PlantRecognizer.serverAddress: it appends "randomstr" and "api/matchstickmen/useonce".</summary>
        public string PlantUrl { get { return BaseUrl + "plant/"; } }
        /// <summary>Each request and its status is written here when set.</summary>
        public TextWriter Log;

        public static FakeServer Start(int port = 0, string seedPath = null) {
            seedPath = Path.GetFullPath(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            FakeServer s = new FakeServer { State = ServerState.Load(seedPath), filesDir = Path.Combine(Path.GetDirectoryName(seedPath), "files") };
            if (port == 0) {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            s.BaseUrl = "http://127.0.0.1:" + port + "/";
            s.listener = new HttpListener();
            s.listener.Prefixes.Add(s.BaseUrl);
            s.listener.Start();
            Task.Run(s.Loop);
            return s;
        }

        public void Stop() {
            listener.Close();
        }

        async Task Loop() {
            while (listener.IsListening) {
                HttpListenerContext ctx;
                try {
                    ctx = await listener.GetContextAsync();
                } catch (Exception) {
                    return;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx) {
            Res res;
            try {
                MemoryStream body = new MemoryStream();
                ctx.Request.InputStream.CopyTo(body);
                lock (State) res = Handle(ctx.Request, ctx.Response, body.ToArray());
            } catch (JsonException e) {
                res = Error(400, e.Message);
            } catch (Exception e) {
                res = Error(500, e.Message);
            }
            try {
                byte[] bytes = res.Body as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(res.Body, JsonSettings));
                ctx.Response.StatusCode = res.Status;
                ctx.Response.ContentType = res.Type;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                Log?.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + res.Status);
            } catch (Exception) {
                ctx.Response.Abort();
            }
        }

        static Res Ok(object body) { return new Res { Body = body }; }
        static Res Code(int code) { return Ok(new { code }); }
        static Res Error(int status, string detail) { return new Res { Status = status, Body = new { detail } }; }
        static Res NotFound() { return Error(404, "Not found."); }

        Res Handle(HttpListenerRequest rq, HttpListenerResponse rs, byte[] raw) {
            string path = rq.Url.AbsolutePath.TrimStart('/');
            if (path.StartsWith("files/")) return ServeFile(Uri.UnescapeDataString(path));
            if (path.StartsWith("plant/")) return Plant(rq.HttpMethod + " " + path.Substring(6));

            // "api/campaign/5/join" is routed as "api/campaign/{}/join" with id 5
            string[] segs = path.TrimEnd('/').Split('/');
            int id = 0, n;
            for (int i = 0; i < segs.Length; i++) {
                if (int.TryParse(segs[i], out n)) {
                    segs[i] = "{}";
                    id = n;
                }
            }
            string route = rq.HttpMethod + " " + string.Join("/", segs);
            JObject b = ParseBody(raw, rq.ContentType);
            bool answer = (bool?)b["answer"] == true;
            if (route == "POST api/users/login") return Login(b, rs);
            if (route == "GET api/setting/ios_check") return Ok(State.IosCheck);

            string sid = rq.Cookies["sessionid"]?.Value;
            Session ses = sid == null ? null : State.Sessions.GetValueOrDefault(sid);
            if (ses == null) return Error(403, "Authentication credentials were not provided.");
            User me = State.User(ses.Uid);
            if (me.Session != sid) return Error(403, "Logged in on another device.");
            if (rq.HttpMethod == "POST" && rq.Headers["X-csrftoken"] != ses.Csrf) return Error(403, "CSRF Failed: CSRF token missing or incorrect.");

            if (segs.Length == 3 && route.StartsWith("GET api/school/")) {
                School sc = State.School;
                if (sc.Name != Uri.UnescapeDataString(segs[2])) return NotFound();
                return Ok(new { id = sc.Id, name = sc.Name, splash = Abs(sc.Splash), logo = Abs(sc.Logo), dat_file = Abs(sc.DatFile), xml_file = Abs(sc.XmlFile) });
            }
            Campaign c = route.Contains("api/campaign/{}") ? State.Campaign(id) : null;
            Participant team = route.Contains("api/team/{}") ? State.Team(id) : null;
            if (c == null && route.Contains("api/campaign/{}") || team == null && route.Contains("api/team/{}")) return NotFound();
            if (team != null) c = State.Campaign(team.Campaign);

            switch (route) {
                case "POST api/users/logout":
                    State.Sessions.Remove(sid);
                    me.Session = null;
                    return Code(1);
                case "POST api/users/info": {
                    DateTime since = ServerState.ParseTime((string)b["update_time"]);
                    return Ok(State.Users.Where(u => Ids(b["ids"]).Contains(u.Id) && u.Updated >= since).Select(UserJson));
                }
                case "POST api/users/custom_update":
                    if (b["customkeyvalue"] != null) me.CustomKeyValue = b["customkeyvalue"];
                    else if (!string.IsNullOrEmpty((string)b["nickname"])) me.Nickname = (string)b["nickname"];
                    else return Code(0);
                    me.Updated = ServerState.Now();
                    return Code(1);
                case "POST api/users/update_file":
                    return UpdateFile(me, raw, rq.ContentType);
                case "GET api/ar":
                    return Ok(State.Ar.Select(a => new { id = a.Id, name = a.Name, ar_name = a.ArName, video_file = Abs(a.Video), thumb = Abs(a.Thumb), scan_thumb = Abs(a.ScanThumb) }));
                case "GET api/ar/{}/comment":
                case "POST api/ar/{}/comment":
                    return Comments(me, id, rq.HttpMethod == "POST" ? b : null);
                case "GET api/config/data":
                    return Ok(new { config = State.Achievements });
                case "GET api/achievement":
                    return Ok(new { join_team = State.Participants.Count(p => p.Team && p.Members.Contains(me.Id)) });
                case "GET api/campaign/simpleall":
                    return Ok(State.Campaigns.Where(x => x.SchoolId == me.SchoolId).Select(x => new { id = x.Id, name = x.Name, updated_time = ServerState.Time(x.Updated) }));
                case "GET api/campaign": {
                    DateTime since = ServerState.ParseTime(rq.QueryString["updated_time"]);
                    return Ok(State.Campaigns.Where(x => x.SchoolId == me.SchoolId && x.Updated > since).Select(CampaignJson));
                }
                case "POST api/campaign/{}/join":
                    return Join(me, c, (string)b["act_key"]);
                case "GET api/campaign/{}/members":
                    return Ok(new { participants_list = State.Units(c).Select(p => p.Id) });
                case "GET api/campaign/{}/detail":
                    return Ok(State.Units(c).Select(UnitJson));
                case "POST api/campaign/{}/create_team":
                    return CreateTeam(me, c, b);
                case "POST api/team/custom":
                    return Ok(State.Participants.Where(p => p.Team && Ids(b["pks"]).Contains(p.Id)).Select(UnitJson));
                case "POST api/team/{}/join":
                    return JoinTeam(me, c, team, (string)b["pwd"]);
                case "GET api/team/{}/leave":
                    if (!team.Members.Contains(me.Id)) return Code(2);
                    if (team.Captain == me.Id) {
                        State.Participants.Remove(team); // the captain leaving dismisses the team
                        c.Updated = ServerState.Now();
                    } else {
                        team.Members.Remove(me.Id);
                        team.Updated = ServerState.Now();
                    }
                    return Code(1);
                case "POST api/team/{}/remove":
                    if (team.Captain != me.Id || team.Members.RemoveAll(m => m != me.Id && Ids(b["ids"]).Contains(m)) == 0) return Code(2);
                    team.Updated = ServerState.Now();
                    return Code(1);
                case "GET api/question": {
                    Campaign qc = State.Campaign(int.TryParse(rq.QueryString["campaign"], out id) ? id : 0);
                    return qc == null ? NotFound() : Ok(State.QuestionsOf(qc).Select(QuestionJson));
                }
                case "POST api/question/{}/answer":
                    return Answer(me, State.Questions.Find(q => q.Id == id), answer);
            }
            if (route.StartsWith("GET api/campaign/{}/") || route == "POST api/campaign/{}/answer_capture_ball")
                return CaptureBall(me, c, segs[3], answer);
            return NotFound();
        }

        static JObject ParseBody(byte[] raw, string contentType) {
            string text = Encoding.UTF8.GetString(raw).Trim();
            if (text.StartsWith("{")) return JObject.Parse(text);
            JObject form = new JObject();
            if (contentType == null || !contentType.StartsWith("multipart/")) {
                foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                    string[] kv = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
            }
            return form;
        }

        static List<int> Ids(JToken list) {
            return list?.ToObject<List<int>>() ?? new List<int>();
        }

        string Abs(string file) {
            return string.IsNullOrEmpty(file) || file.Contains("://") ? file : BaseUrl + file;
        }

        static string Token() {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        static int Seconds(TimeSpan t) {
            return Math.Max(0, (int)t.TotalSeconds);
        }

        Res ServeFile(string path) {
            byte[] data;
            if (!State.Uploads.TryGetValue(path, out data)) {
                string file = Path.Combine(filesDir, path.Substring(6));
                if (path.Contains("..") || !File.Exists(file)) return NotFound();
                data = File.ReadAllBytes(file);
            }
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string type = ext == ".png" ? "image/png" : ext == ".jpg" ? "image/jpeg" : ext == ".xml" ? "text/xml" : ext == ".mp4" ? "video/mp4" : "application/octet-stream";
            return new Res { Body = data, Type = type };
        }

        // The licence service hands out keys but never grants: the refusal carries a code other than
        // Valid (2, not available) and no real signature, so PlantRecognizer shows its refusal notice.
        Res Plant(string route) {
            if (route == "GET randomstr") return Ok(new { key = Token() });
            if (route == "POST api/matchstickmen/useonce") return Ok(new { code = 2, time = ServerState.Time(ServerState.Now()), sign = "unsigned" });
            return NotFound();
        }

        Res Login(JObject b, HttpListenerResponse rs) {
            User u = State.Users.Find(x => x.Username == (string)b["username"] && x.Password == (string)b["password"]);
            if (u == null) return Error(400, "Unable to log in with provided credentials.");
            Session ses = new Session { Id = Token(), Csrf = Token(), Uid = u.Id };
            State.Sessions[ses.Id] = ses;
            u.Session = ses.Id;
            // StickmenNetwork.ParseLoginResult reads each value up to the next ';'
            rs.AppendHeader("Set-Cookie", "csrftoken=" + ses.Csrf + "; Max-Age=31449600; Path=/");
            rs.AppendHeader("Set-Cookie", "sessionid=" + ses.Id + "; HttpOnly; Max-Age=1209600; Path=/");
            return Ok(UserJson(u));
        }

        object UserJson(User u) {
            return new {
                id = u.Id, username = u.Username, email = u.Email, nickname = u.Nickname, image = Abs(u.Image),
                school = State.School.Name, schoolid = u.SchoolId, identity_type = u.Identity, permission = u.Permission,
                customkeyvalue = u.CustomKeyValue, update_time = ServerState.Time(u.Updated)
            };
        }

        Res UpdateFile(User me, byte[] raw, string contentType) {
            Match m = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)");
            if (!m.Success) return Code(0);
            // Latin1 maps bytes one to one, so the parts can be cut as text and turned back into bytes
            foreach (string part in Encoding.Latin1.GetString(raw).Split("--" + m.Groups[1].Value)) {
                int head = part.IndexOf("\r\n\r\n");
                if (head < 0 || !Regex.IsMatch(part.Substring(0, head), "name=\"?image\"?(;|\\s|$)")) continue;
                string body = part.Substring(head + 4);
                byte[] data = Encoding.Latin1.GetBytes(body.EndsWith("\r\n") ? body.Substring(0, body.Length - 2) : body);
                if (data.Length == 0) return Code(0);
                string ext = data[0] == 0x89 ? "png" : data[0] == 0xFF ? "jpg" : "dat";
                me.Image = "files/uploads/" + me.Id + "_" + State.NextId++ + "." + ext;
                State.Uploads[me.Image] = data;
                me.Updated = ServerState.Now();
                return Ok(new { code = 1, image = Abs(me.Image) });
            }
            return Code(0);
        }

        Res Comments(User me, int arId, JObject post) {
            if (!State.Ar.Exists(a => a.Id == arId)) return NotFound();
            if (post != null) {
                string text = (string)post["text"];
                if (string.IsNullOrEmpty(text)) return Error(400, "text is required.");
                State.Comments.Add(new Comment { Id = State.NextId++, ArId = arId, Uid = me.Id, Text = text, Time = ServerState.Now() });
            }
            var list = State.Comments.Where(x => x.ArId == arId).OrderBy(x => x.Time)
                .Select(x => new { id = x.Id.ToString(), time = ServerState.Time(x.Time), text = x.Text, uid = x.Uid, username = State.User(x.Uid)?.Nickname });
            return Ok(post != null ? (object)list.Last() : list);
        }

        object CampaignJson(Campaign c) {
            return new {
                id = c.Id, name = c.Name, description = c.Description, type = c.Type, team_type = c.TeamType, status = c.Status,
                appear_type = c.AppearType, polygon = c.Polygon, time_limit = c.TimeLimit, question_count = State.QuestionsOf(c).Count(),
                thumbnail = Abs(c.Thumbnail), scan_info = new { campaign_dat_file = Abs(c.DatFile), campaign_xml_file = Abs(c.XmlFile) },
                participants_list = State.Units(c).Select(p => p.Id), start_time = ServerState.Time(c.Start),
                finish_time = ServerState.Time(c.Finish), updated_time = ServerState.Time(c.Updated)
            };
        }

        static object UnitJson(Participant p) {
            return new {
                id = p.Id, uid = p.Id, score = p.Score, time_used = p.TimeUsed, right = p.Right, answerd = p.Answered,
                updated_time = ServerState.Time(p.Updated), team_name = p.Team ? p.Name : null, captain = p.Team ? p.Captain : (int?)null,
                member = p.Team ? p.Members : null, max_member = p.Team ? p.MaxMember : (int?)null,
                has_pwd = p.Team ? !string.IsNullOrEmpty(p.Pwd) : (bool?)null
            };
        }

        object QuestionJson(Question q) {
            JObject data = (JObject)q.Data.DeepClone();
            foreach (string key in new[] { "image", "video" }) {
                if (data[key] != null) data[key] = Abs((string)data[key]);
            }
            return new { id = q.Id, order_id = q.Order, latitude = q.Lat, longitude = q.Lng, data };
        }

        /// <summary>Seconds the participant has left: until the campaign ends or its time limit, counted
        /// from when the participant started (not before the campaign starts), runs out.</summary>
        int TimeLeft(Campaign c, Participant p) {
            DateTime start = p != null && p.Started > c.Start ? p.Started : c.Start, end = c.Finish, now = ServerState.Now();
            if (c.TimeLimit > 0 && start.AddMinutes(c.TimeLimit) < end) end = start.AddMinutes(c.TimeLimit);
            return Seconds(end - (now > start ? now : start));
        }

        bool Running(Campaign c) {
            DateTime now = ServerState.Now();
            return c.Status == "active" && now >= c.Start && now < c.Finish;
        }

        // codes: StickmenCampaign.JoinState
        Res Join(User me, Campaign c, string code) {
            DateTime now = ServerState.Now();
            int state = c.SchoolId != me.SchoolId ? 2 : me.Identity != "student" ? 5 : code != c.Code ? 3 : c.Status != "active" || now >= c.Finish ? 4 : 1;
            if (state != 1) return Code(state);
            if (!c.Joined.Contains(me.Id)) {
                c.Joined.Add(me.Id);
                if (c.TeamType == "personal") {
                    State.Participants.Add(new Participant { Id = me.Id, Campaign = c.Id, Members = { me.Id }, Started = now, Updated = now });
                    c.Updated = now;
                }
            }
            return Ok(new { code = 1, time_left = TimeLeft(c, State.Unit(c, me.Id)), count_down = Seconds(c.Start - now) });
        }

        /// <summary>Teams form and change in a free-team campaign the user joined, until it finishes.</summary>
        static bool TeamsOpen(Campaign c, User me) {
            return c.TeamType == "free_team" && c.Joined.Contains(me.Id) && c.Status == "active" && ServerState.Now() < c.Finish;
        }

        // codes: CampaignTeam.CreateState
        Res CreateTeam(User me, Campaign c, JObject b) {
            int state = c.TeamType == "personal" ? 4 : !TeamsOpen(c, me) ? 3 : State.Unit(c, me.Id) != null ? 5
                : c.MaxTeams > 0 && State.Units(c).Count() >= c.MaxTeams ? 2 : 1;
            if (state != 1) return Code(state);
            DateTime now = ServerState.Now();
            Participant t = new Participant {
                Id = State.NextId++, Campaign = c.Id, Team = true, Name = (string)b["team_name"], Captain = me.Id, Members = { me.Id },
                MaxMember = Math.Max(1, (int?)b["max_member"] ?? 1), Pwd = (string)b["pwd"], Started = now, Updated = now
            };
            State.Participants.Add(t);
            c.Updated = now;
            return Ok(new { code = 1, id = t.Id });
        }

        // codes: CampaignTeam.JoinState; a dismissed team is already a 404
        Res JoinTeam(User me, Campaign c, Participant t, string pwd) {
            if (t.Members.Contains(me.Id)) return Code(1);
            int state = !TeamsOpen(c, me) || State.Unit(c, me.Id) != null ? 2
                : t.Members.Count >= t.MaxMember ? 3 : !string.IsNullOrEmpty(t.Pwd) && pwd != t.Pwd ? 4 : 1;
            if (state == 1) {
                t.Members.Add(me.Id);
                t.Updated = ServerState.Now();
            }
            return Code(state);
        }

        // codes: GameQuestionSet.ServerCheckState; the client checks the answer and sends whether it was right
        Res Answer(User me, Question q, bool right) {
            if (q == null) return NotFound();
            Campaign c = State.Campaign(q.Campaign);
            Participant p = State.Unit(c, me.Id);
            int state = c.Status != "active" || ServerState.Now() < c.Start ? 4 : p == null ? 5 : TimeLeft(c, p) <= 0 ? 3 : p.Answered.Contains(q.Id) ? 2 : 1;
            if (state == 1) {
                p.Answered.Add(q.Id);
                if (right) {
                    p.Right.Add(q.Id);
                    p.Score += q.Score;
                }
                Touch(c, p);
            }
            return Ok(new { code = state, time_left = TimeLeft(c, p) });
        }

        void Touch(Campaign c, Participant p) {
            p.Updated = ServerState.Now();
            p.TimeUsed = Seconds(p.Updated - (p.Started > c.Start ? p.Started : c.Start));
        }

        // The ball runs while a teacher has started it; a student's countdown holds it for BallSeconds,
        // and a right answer within that time scores BallScore.
        Res CaptureBall(User me, Campaign c, string action, bool right) {
            if (c.AppearType != "p") return NotFound();
            DateTime now = ServerState.Now();
            bool held = c.BallHolder != 0 && now < c.BallSince.AddSeconds(c.BallSeconds);
            Participant p = State.Unit(c, me.Id);
            switch (action) {
                case "current_capture_ball":
                    return Ok(new { code = c.BallRunning ? 1 : 2, holder = held ? c.BallHolder : 0 });
                case "start_capture_ball":
                    if (me.Identity != "teacher") return Code(0);
                    if (!Running(c)) return Code(2);
                    c.BallRunning = true;
                    return Code(1);
                case "reset_capture_ball":
                    if (me.Identity != "teacher") return Code(0);
                    c.BallRunning = false;
                    c.BallHolder = 0;
                    return Code(1);
                case "countdown_capture_ball": {
                    int state = !c.BallRunning || !Running(c) ? 2 : p == null ? 4 : held && c.BallHolder != me.Id ? 3 : 1;
                    if (state == 1) {
                        c.BallHolder = me.Id;
                        c.BallSince = now;
                    }
                    return Ok(new { code = state, duration = c.BallSeconds });
                }
                case "unlock_capture_ball":
                    if (c.BallHolder == me.Id) c.BallHolder = 0;
                    return Code(1);
                case "answer_capture_ball": {
                    // codes: GameQuestionSet.CaptureBallCheckState
                    int state = !c.BallRunning || !Running(c) ? 2 : p == null || c.BallHolder != me.Id ? 4 : !held ? 3 : 1;
                    if (c.BallHolder == me.Id) c.BallHolder = 0;
                    if (state == 1 && right) {
                        p.Score += c.BallScore;
                        Touch(c, p);
                    }
                    return Code(state);
                }
            }
            return NotFound();
        }
    }
}
