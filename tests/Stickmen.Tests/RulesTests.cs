/*
 * Runs project code directly in the test process. Saved login data must be encrypted on disk, and
 * a plain cookie.txt must be read once and then deleted. Campaign JSON must map its status, start
 * and finish window and team type onto campaign enums. A StickmenNetwork login against FakeServer
 * is pumped frame by frame. Loading the Login scene twice must leave one global network and
 * achievement manager.
 */
using System;
using System.IO;
using LitJson;
using StickmenPlayer;
using StickmenServer;
using UnityEngine;
using Xunit;

namespace Stickmen.Tests {

    /// <summary>Tests that run the project's code inside the test process, on the engine stand-in.</summary>
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>
    /// The "engine" collection disables parallel runs, because these tests share engine-wide state:
    /// persistentDataPath files, PlayerPrefs, loaded scenes and the StickmenNetwork singleton.
    /// </summary>
    [Collection("engine")]
    public class RulesTests {
        [Fact]
        public void SavedLoginComesBackFromTheEncryptedFileAndAPlainOneIsReadOnce() {
            // SaveCookieData writes to the "cookie" file, whose text must not contain the user
            // name in readable form.
            GlobalSettings.SaveCookieData("{\"user_name\":\"student1\"}");
            string encrypted = File.ReadAllText(Path.Combine(Application.persistentDataPath, "cookie"));
            Assert.DoesNotContain("student1", encrypted);
            Assert.Equal("{\"user_name\":\"student1\"}", GlobalSettings.LoadCookieData());

            // A plain cookie.txt takes precedence on the next load and is deleted by it, so the
            // load after that returns the encrypted data again.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "cookie.txt"), "plain");
            Assert.Equal("plain", GlobalSettings.LoadCookieData());
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "cookie.txt")));
            Assert.Equal("{\"user_name\":\"student1\"}", GlobalSettings.LoadCookieData());
        }

        /// <summary>
        /// Builds campaign JSON with fixed id, type and appear_type, formats both times with
        /// ToSolvatiaServerTimeString, and parses it through ParseFromData.
        /// </summary>
        static StickmenCampaign Parse(string status, DateTime start, DateTime finish, string team) {
            JsonData json = JsonMapper.ToObject("{\"id\":7,\"type\":\"outdoor\",\"team_type\":\"" + team + "\",\"status\":\"" + status
                + "\",\"appear_type\":\"p\",\"start_time\":\"" + start.ToSolvatiaServerTimeString() + "\",\"finish_time\":\"" + finish.ToSolvatiaServerTimeString() + "\"}");
            return StickmenCampaign.ParseFromData(1, 1, json);
        }

        [Fact]
        public void CampaignFromServerJsonTakesItsStateTimesAndTeamType() {
            // State comes from status and the clock: "active" with now inside the window gives
            // Running, a future start gives WaitForStart, and a past finish gives Finished.
            // "inactive" gives Inactive even inside the window.
            DateTime now = DateTime.Now;
            StickmenCampaign running = Parse("active", now.AddHours(-1), now.AddHours(1), "free_team");
            Assert.Equal(StickmenCampaign.CampaignState.Running, running.campaignState);
            Assert.Equal(StickmenCampaign.CampaignTeamType.FreeTeam, running.teamType);
            Assert.Equal(StickmenCampaign.CampaignType.Outdoor, running.campaignType);
            Assert.Equal(StickmenCampaign.QuestNodeType.DM_Capture, running.questNodeType);
            // Both sides go through the server time format, so only the precision that format
            // carries is compared.
            Assert.Equal(now.AddHours(1).ToSolvatiaServerTimeString(), running.finishTime.ToSolvatiaServerTimeString());
            Assert.Equal(StickmenCampaign.CampaignState.WaitForStart, Parse("active", now.AddHours(1), now.AddHours(2), "personal").campaignState);
            Assert.Equal(StickmenCampaign.CampaignState.Finished, Parse("active", now.AddHours(-2), now.AddHours(-1), "personal").campaignState);
            Assert.Equal(StickmenCampaign.CampaignState.Inactive, Parse("inactive", now.AddHours(-1), now.AddHours(1), "personal").campaignState);
            // Any team_type other than "free_team", here "personal", maps to None.
            Assert.Equal(StickmenCampaign.CampaignTeamType.None, Parse("active", now, now, "personal").teamType);
        }

        /// <summary>
        /// UserLogin reports through a callback, so frames are pumped up to 500 times with 10 ms
        /// sleeps until it fires; result stays null if it never does. The network object is
        /// destroyed afterwards, so each call starts with a fresh component.
        /// </summary>
        static LoginResult Login(FakeServer server, string user, string password) {
            StickmenNetwork network = new GameObject("Network").AddComponent<StickmenNetwork>();
            network.m_LogicServer = server.BaseUrl;
            LoginResult result = null;
            network.UserLogin(user, password, r => result = r);
            for (int i = 0; i < 500 && result == null; i++) {
                Engine.Frame();
                System.Threading.Thread.Sleep(10);
            }
            UnityEngine.Object.DestroyImmediate(network.gameObject);
            return result;
        }

        [Fact]
        public void UserLoginAgainstTheServerStandInGivesTheSeededUserAndRefusesAWrongPassword() {
            FakeServer server = FakeServer.Start();
            LoginResult result = Login(server, "student1", "pass1");
            Assert.Equal(1, result.userId);
            Assert.Equal(server.State.School.Name, result.school);
            Assert.False(string.IsNullOrEmpty(result.csrftoken));
            // A wrong password still produces a LoginResult, but with an empty csrftoken.
            LoginResult refused = Login(server, "student1", "wrong");
            Assert.True(string.IsNullOrEmpty(refused.csrftoken));
            server.Stop();
        }

        [Fact]
        public void LoginSceneCreatesTheGlobalPrefabOnceAndStartsTheController() {
            Player.ServerUrl = "http://127.0.0.1:9/";
            // UserPermission set to 1 is what the login controller's permission toggle must show
            // as on.
            PlayerPrefs.SetInt("UserPermission", 1);
            Engine.SceneBuilder = Scenes.Build;
            // The Login scene is loaded twice, with a frame after each load, so the Single checks
            // prove the global prefab is not created again on reload.
            Engine.LoadScene("Login");
            Engine.Frame();
            Engine.LoadScene("Login");
            Engine.Frame();
            Assert.Single(UnityEngine.Object.FindObjectsOfType<StickmenNetwork>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AchievementManager>());
            StickmenLoginController login = UnityEngine.Object.FindObjectOfType<StickmenLoginController>();
            Assert.True(login.m_ToggleUserPermission.isOn);
            Assert.NotNull(StickmenNetwork.Instance.cookieCache);
        }
    }
}
