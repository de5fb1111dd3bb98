using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    // J2, J3 and the language of J5: what a first start or the next start shows, run as a user runs them: the player,
    // with its commands on standard input, against a server stand-in of its own with the stand-in's data (no name yet).
    public class AccountFirstStartTests
    {
        /// <summary>
        /// Returns the text from the first occurrence of from up to, but not including, the next
        /// occurrence of to after it; for "x &gt; show A ok &gt; set B" with from "&gt; show A" and
        /// to "&gt; set" it gives "&gt; show A ok ". The search is ordinal and so case-sensitive.
        /// It throws ArgumentOutOfRangeException when either marker is missing.
        /// </summary>
        private static string Between(string output, string from, string to)
        {
            var start = output.IndexOf(from, StringComparison.Ordinal);
            return output.Substring(start, output.IndexOf(to, start + from.Length, StringComparison.Ordinal) - start);
        }

        [Fact]
        public void ChoosingANameClosesTheNameScreen()
        {
            var output = Run("wait 1", "show NameOrLogin", "set NameOrLogin.input Rocco", "call NameOrLogin.OnUsernameContinueClicked",
                "wait 2", "show NameOrLogin", "quit")[0];

            Assert.DoesNotContain("! no active NameOrLogin", Between(output, "> show NameOrLogin", "> set"));
            Assert.Contains("performing modifyUser", Between(output, "> call NameOrLogin.OnUsernameContinueClicked", "> show"));
            // LastIndexOf reaches the second show, made after modifyUser was answered; the first
            // show's section must not hold this line.
            Assert.Contains("! no active NameOrLogin", output.Substring(output.LastIndexOf("> show NameOrLogin", StringComparison.Ordinal)));
        }

        [Fact]
        public void NameChecksKeepTheLengthRuleAndHintAtTheOwnerOfATakenName()
        {
            var output = Run("wait 1",
                "set NameOrLogin.input Ro", "call NameOrLogin.OnUsernameContinueClicked", "show Dialog", "call Dialog.OnOkClicked",
                "set NameOrLogin.input " + new string('x', 33), "call NameOrLogin.OnUsernameContinueClicked", "show Dialog", "call Dialog.OnOkClicked",
                "set NameOrLogin.input Viper", "wait 2", "show NameOrLogin",
                "set NameOrLogin.input Ghost", "wait 2", "show NameOrLogin",
                "set NameOrLogin.input Rocco", "wait 2", "show NameOrLogin", "quit")[0];

            // Only the two rejected names are submitted with Continue, and each gives a dialog.
            // The last three names are only typed and waited on, so their hints must appear with
            // no request to modify the user.
            Assert.Contains("show: text: The name must have 3 to 32 characters.", Between(output, "> set NameOrLogin.input Ro", "> call Dialog"));
            // The 33-character name is the first input starting with "xxx"; the earlier "Ro"
            // marker is found first because the "Rocco" line comes later.
            Assert.Contains("show: text: The name must have 3 to 32 characters.", Between(output, "> set NameOrLogin.input xxx", "> call Dialog"));
            Assert.DoesNotContain("performing modifyUser", output);
            // The section runs from the first "Viper" to the next "> set", which is the echo of
            // typing "Ghost".
            Assert.Contains("hintText: This name belongs to an account. If it is yours, log in with it.", Between(output, "Viper", "> set"));
            Assert.Contains("hintText: This name is already taken. Please choose another one.", Between(output, "Ghost", "> set"));
            // No hint may follow the free name, up to the quit command.
            Assert.DoesNotContain("hintText", Between(output, "Rocco", "> quit"));
        }

        [Fact]
        public void RecoveringAnAccountByPinBringsItsModels()
        {
            // The head-up display is shown first for the fresh account's coins. The login is then
            // cancelled, a PIN is asked for with "Vip" and then with the address, and the code is
            // entered.
            var output = Run("wait 1", "show HeadUpDisplayController", "call NameOrLogin.OnLoginWithAccountClicked",
                "call LoginWithCredentials.OnFacebookLoginClicked", "wait 1",
                "set LoginWithCredentials.usernameOrEmailInput Vip", "call LoginWithCredentials.OnSendDevicePinClicked", "wait 1",
                "set LoginWithCredentials.usernameOrEmailInput viper@example.com", "call LoginWithCredentials.OnSendDevicePinClicked", "wait 2",
                "set EnterPin.pinInput 1234", "call EnterPin.OnVerifyCodeClicked", "wait 3",
                "show Dialog", "show HeadUpDisplayController", "show FullscreenWindowController", "quit")[0];

            Assert.Contains("show: Main/ResourceBar/coins: 100", Between(output, "> show HeadUpDisplayController", "> call"));
            Assert.Contains("Facebook: login cancelled", output);
            Assert.DoesNotContain("performing addDeviceWithFacebook", output);
            // "Vip" and "viper" differ in case, so the ordinal search finds the short input's echo
            // first; typing only "Vip" must send no PIN request.
            Assert.DoesNotContain("performing sendDevicePin", Between(output, "usernameOrEmailInput Vip", "usernameOrEmailInput viper"));
            Assert.Contains("performing sendDevicePin", Between(output, "usernameOrEmailInput viper", "> set EnterPin"));
            // Everything from the code check to the end of the output.
            var verified = output.Substring(output.IndexOf("> call EnterPin.OnVerifyCodeClicked", StringComparison.Ordinal));
            // In .NET regex "." does not match a newline, so "(.|\n)*" lets the device be added on
            // one line and the refresh follow on a later one, in that order.
            Assert.Matches("performing addDeviceWithPin(.|\n)*performing refresh", verified);
            Assert.Contains("show: title: Account found", verified);
            Assert.Contains("show: Main/ResourceBar/coins: 250", verified);
            Assert.Contains("! no active FullscreenWindowController", verified);
        }

        [Fact]
        public void ChosenLanguageIsTheLocaleOfTheNextStart()
        {
            // The first start ends in the quit that follows confirming the dialog and has no quit
            // command. The second start's comma in "1,50K" and its "Deutsch" title show the
            // language the first start chose.
            var outputs = Run(new[] { "wait 1", "call ContentController.ShowWindow settings", "wait 1", "call ListBox.SelectOption 1",
                    "show Dialog", "call Dialog.OnOkClicked" },
                new[] { "wait 1", "show HeadUpDisplayController", "call ContentController.ShowWindow settings", "wait 1",
                    "show LanguageSettingsEntity", "quit" });

            Assert.Contains("show: title: Change language", outputs[0]);
            Assert.Contains("Application.Quit", outputs[0]);
            Assert.Contains("show: Main/ResourceBar/money: 1,50K", outputs[1]);
            Assert.Contains("show: languageOptions/Title: Deutsch", outputs[1]);
        }

        private static string[] Run(params string[] commands)
        {
            // One start only; its output is the single element.
            return Run(new[] { commands });
        }

        // The player once for each list of commands, one after the other, on the same device, against one server stand-in.
        private static string[] Run(params string[][] starts)
        {
            // Walks up from the test binaries to the solution root. If no folder holds the
            // solution file, GetDirectoryName finally gives null and Path.Combine throws
            // ArgumentNullException.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "MercenaryWars.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            // A new directory name for each Run, so the first start finds no saved account. All of
            // this Run's starts share it as their persistent data path.
            var device = Path.Combine(Path.GetTempPath(), "mw-account-" + Guid.NewGuid().ToString("N"));
            // PORT is 0, and the port actually used is read from the server's first output line.
            using var server = Process.Start(new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
            {
                RedirectStandardOutput = true,
                Environment = { ["PORT"] = "0" }
            });
            try
            {
                var url = Regex.Match(server.StandardOutput.ReadLine() ?? "", @"http://127\.0\.0\.1:\d+/").Value;
                var outputs = new string[starts.Length];
                for (var i = 0; i < starts.Length; i++)
                {
                    using var player = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "player.dll"))
                    {
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        Environment = { ["GAME_SERVER_URL"] = url, ["PAYMENT_URL"] = url, ["UNITY_PERSISTENT_DATA_PATH"] = device }
                    });
                    try
                    {
                        // the commands go in once the start is done (its last step, J1's setDevicePush, has been answered)
                        var output = new StringBuilder();
                        // The loop appends its initial empty line and every line before the first
                        // one with "performing setDevicePush". That line itself is dropped, and so
                        // are lines when standard output ends first.
                        var started = Task.Run(() =>
                        {
                            for (var line = ""; line != null && !line.Contains("performing setDevicePush"); line = player.StandardOutput.ReadLine())
                            {
                                output.AppendLine(line);
                            }
                        });
                        // A start taking over 90 seconds fails the test; the finally below then
                        // kills the player.
                        Assert.True(started.Wait(90000), "the game did not start");
                        player.StandardInput.Write(string.Join("\n", starts[i]) + "\n");
                        // Closing standard input tells the player that no more commands follow the
                        // last one.
                        player.StandardInput.Close();
                        // Reads until the player closes its output, then joins it to the startup
                        // lines.
                        outputs[i] = output + player.StandardOutput.ReadToEnd();
                        Assert.True(player.WaitForExit(60000));
                    }
                    finally
                    {
                        if (!player.HasExited)
                        {
                            // Only a player left running after a failed assertion or timeout is
                            // killed.
                            player.Kill();
                        }
                    }
                }
                return outputs;
            }
            finally
            {
                // Runs even when a start fails, so no server outlives the test.
                server.Kill();
            }
        }
    }
}
