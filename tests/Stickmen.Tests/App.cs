using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using StickmenServer;

namespace Stickmen.Tests {

    /// <summary>Runs the player as a new user would: its own process, typed commands, printed output.</summary>
    public static class App {
        [ModuleInitializer]
        internal static void InProcessData() {
            UnityEngine.Application.persistentDataPath = NewData();
        }

        public static string NewData() {
            string dir = Path.Combine(Path.GetTempPath(), "stickmen-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Run(FakeServer server, string data, params string[] commands) {
            return Run(null, server, data, commands);
        }

        /// <summary>As Run, on a device in the time zone named by zone (TZ) when it is given.</summary>
        public static string Run(string zone, FakeServer server, string data, params string[] commands) {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", server.BaseUrl, "--data", data }) {
                start.ArgumentList.Add(a);
            }
            if (zone != null) {
                start.Environment["TZ"] = zone;
            }
            using (Process p = Process.Start(start)) {
                p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                p.StandardInput.Close();
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(120000)) {
                    p.Kill(true);
                }
                return output.Result + error.Result;
            }
        }

        /// <summary>Logs in as the seeded user and waits for the next scene.</summary>
        public static string[] Login(string user, string password) {
            return new[] { "click UserPermission", "type UserName " + user, "type Password " + password, "tap StickmenLoginController.OnLogin", "wait 7" };
        }
    }
}
