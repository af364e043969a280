// Stand-in for the game server's database: the in-memory state of the server stand-in, loaded from
// seed.json (times there are hours relative to the start, file paths relative to the server), public
// so that tests can read and change it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StickmenServer {
    public class School { public int Id; public string Name, Splash, Logo, DatFile, XmlFile; }

    public class User {
        public int Id, SchoolId;
        public string Username, Password, Nickname, Email, Image, Identity;
        public string[] Permission = new string[0];
        public JToken CustomKeyValue;
        public DateTime Updated;
        public string Session; // sessionid of the latest login; older sessions of this user get 403
    }

    public class ArItem { public int Id; public string Name, ArName, Video, Thumb, ScanThumb; }

    public class Comment { public int Id, ArId, Uid; public string Text; public double Hours; public DateTime Time; }

    public class Campaign {
        public int Id, SchoolId, TimeLimit, MaxTeams, BallScore, BallSeconds; // TimeLimit in minutes
        public string Name, Description, Type, TeamType, AppearType, Status = "active", Code, Thumbnail, DatFile, XmlFile;
        public JToken Polygon;
        public double StartHours, FinishHours;
        public DateTime Start, Finish, Updated;
        public List<int> Joined = new List<int>(); // users who joined with the code
        public bool BallRunning;                   // capture ball started by a teacher
        public int BallHolder;                     // user counting down on the ball, 0 for none
        public DateTime BallSince;
    }

    public class Question {
        public int Id, Campaign, Order;
        public double? Lat, Lng;
        public JObject Data; // the "data" node as GameQuestion parses it
        public int Score => (int?)Data["score"] ?? 0;
    }

    /// <summary>A person (Id is the user id) or a team (Id from NextId) taking part in a campaign.</summary>
    public class Participant {
        public int Id, Campaign, Captain, MaxMember = 1, Score, TimeUsed;
        public bool Team;
        public string Name, Pwd;
        public List<int> Members = new List<int>(), Right = new List<int>(), Answered = new List<int>();
        public DateTime Started, Updated;
    }

    public class Session { public string Id, Csrf; public int Uid; }

    public class ServerState {
        public School School;
        public List<User> Users;
        public List<ArItem> Ar;
        public List<Campaign> Campaigns;
        public List<Question> Questions;
        public List<Participant> Participants;
        public List<Comment> Comments;
        public JArray Achievements;
        public JObject IosCheck;
        public int NextId = 1000;
        public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>(); // served under files/uploads/

        public static ServerState Load(string path) {
            ServerState s = JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path));
            DateTime now = Now();
            foreach (Campaign c in s.Campaigns) {
                c.Start = now.AddHours(c.StartHours);
                c.Finish = now.AddHours(c.FinishHours);
                c.Updated = now;
            }
            foreach (Participant p in s.Participants) p.Started = p.Updated = now;
            foreach (User u in s.Users) u.Updated = now;
            foreach (Comment c in s.Comments) c.Time = now.AddHours(c.Hours);
            return s;
        }

        /// <summary>Local time cut to whole microseconds, as the client's time strings carry it.</summary>
        public static DateTime Now() {
            DateTime t = DateTime.Now;
            return t.AddTicks(-(t.Ticks % 10));
        }

        public static string Time(DateTime t) {
            return t.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
        }

        public static DateTime ParseTime(string s) {
            DateTime t;
            return DateTime.TryParseExact(s, new[] { "yyyy-MM-dd'T'HH:mm:ss.FFFFFF", "yyyy-MM-dd'T'HH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out t) ? t : DateTime.MinValue;
        }

        public User User(int id) { return Users.Find(u => u.Id == id); }
        public Campaign Campaign(int id) { return Campaigns.Find(c => c.Id == id); }
        public Participant Team(int id) { return Participants.Find(p => p.Team && p.Id == id); }
        public IEnumerable<Participant> Units(Campaign c) { return Participants.Where(p => p.Campaign == c.Id); }
        public IEnumerable<Question> QuestionsOf(Campaign c) { return Questions.Where(q => q.Campaign == c.Id).OrderBy(q => q.Order); }

        /// <summary>The person or team through which the user takes part in the campaign.</summary>
        public Participant Unit(Campaign c, int uid) { return Units(c).FirstOrDefault(p => p.Members.Contains(uid)); }
    }
}
