using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    // J1's branches that only a fresh start takes, run as a user runs them: the player, with its commands on standard input,
    // against a second server stand-in whose user has a name, unread news and battles, and an active PIN; then J7's quit.
    public class FirstStartTests
    {
        /// <summary>
        /// This test runs separate processes and is in no collection, so it shares nothing with the
        /// "game" fixture.
        /// </summary>
        [Fact]
        public void UnreadNewsBattlesAndActivePinShowAtStart()
        {
            var output = RunPlayer(@"{""user"": {""name"": ""Rocco"", ""numUnreadNews"": 1, ""numUnreadBattles"": 1}}",
                @"{""result"": {""hasActivePin"": true, ""token"": ""stand-in-device-token-1001""}}",
                "wait 10", "show NewsPage", "show EnterPin", "show FeedbackController", "call FeedbackController.OnClick", "wait 2", "call GameController.Quit");

            Assert.Contains("Welcome to Mercenary Wars", output);
            Assert.DoesNotContain("! no active EnterPin", output);
            // Only output after the click is searched; a missing echo makes IndexOf give -1, and
            // Substring then throws.
            Assert.Contains("performing markBattlesRead", output.Substring(output.IndexOf("> call FeedbackController.OnClick")));
            Assert.Contains("Application.Quit", output.Substring(output.IndexOf("> call GameController.Quit")));
        }

        // The player run as a process against its own server stand-in, whose data is the stand-in's with these models merged in
        // (and, when given, this initApp answer); gives what the player printed.
        internal static string RunPlayer(string models, string initApp, params string[] commands)
        {
            var root = AppContext.BaseDirectory;
            // The loop walks up from the build folder to the solution's folder; if there is none,
            // GetDirectoryName reaches null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "MercenaryWars.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            // A new folder for each run, so runs never share server data.
            var data = Path.Combine(Path.GetTempPath(), "mw-first-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(Path.Combine(root, "stubs", "server", "data"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(data, Path.GetRelativePath(Path.Combine(root, "stubs", "server", "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var state = JObject.Parse(File.ReadAllText(Path.Combine(data, "models.json")));
            // Merge combines nested objects: "user.name" replaces the stored name, and the user's
            // other fields stay.
            state.Merge(JObject.Parse(models));
            File.WriteAllText(Path.Combine(data, "models.json"), state.ToString());
            if (initApp != null)
            {
                File.WriteAllText(Path.Combine(data, "actions", "initApp.json"), initApp);
            }

            // PORT 0 leaves the port choice to the system; the server's first output line carries
            // its URL.
            using var server = Process.Start(new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
            {
                RedirectStandardOutput = true,
                Environment = { ["PORT"] = "0", ["DATA_DIR"] = data }
            });
            try
            {
                // If that line is missing or does not match, the URL is empty.
                var url = Regex.Match(server.StandardOutput.ReadLine() ?? "", @"http://127\.0\.0\.1:\d+/").Value;
                using var player = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "player.dll"))
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    Environment =
                    {
                        ["GAME_SERVER_URL"] = url, ["PAYMENT_URL"] = url,
                        ["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(data, "persistent")
                    }
                });
                // All commands are written at once and input is closed, so the player reaches end
                // of input after the last one.
                player.StandardInput.Write(string.Join("\n", commands) + "\n");
                player.StandardInput.Close();
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // player's exit; the wait allows 60 s.
                var output = player.StandardOutput.ReadToEnd();
                Assert.True(player.WaitForExit(60000));
                return output;
            }
            finally
            {
                // The server is killed even when the player fails or times out.
                server.Kill();
            }
        }
    }
}
