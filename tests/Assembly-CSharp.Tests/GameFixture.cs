/*
 * Starts one local node server on a free port, using a temporary copy of its data with the test
 * project's data files laid over it. It points the game at that server through environment
 * variables, loads the game's scenes in the headless player loop, and shares all of this across
 * the "game" collection. Console output is teed into a buffer, so a test can take a mark and read
 * what was printed after it. Do runs a player command and then steps frames until the request
 * counter, kept by App's start and end hooks, falls back to zero. Dispose restores the console and
 * stops the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Ties the collection name to one GameFixture, so xUnit builds it once for all classes marked
    /// [Collection("game")] and does not run those classes in parallel.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    // The server stand-in on a free port with the tests' own data, and the game's scenes loaded as the player loads them.
    public sealed class GameFixture : IDisposable
    {
        private readonly Process _server;
        private readonly StringBuilder _console = new StringBuilder();
        private readonly TextWriter _originalOut = Console.Out;

        /// <summary>
        /// Raised at each request start and lowered at each end. Do treats zero or less as all
        /// answers having arrived.
        /// </summary>
        private int _pendingRequests;

        public string DataDir { get; }

        public GameFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "MercenaryWars.sln")))
            {
                root = Path.GetDirectoryName(root);
            }

            // the tests' data: the stand-in's own, with the files of tests/…/data laid over it
            DataDir = Path.Combine(Path.GetTempPath(), "mw-tests-" + Guid.NewGuid().ToString("N"));
            // Copied in this order, and Copy overwrites, so a test data file with the same
            // relative path replaces the server's own.
            Copy(Path.Combine(root, "stubs", "server", "data"), DataDir);
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), DataDir);

            _server = Process.Start(new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                Environment = { ["PORT"] = "0", ["DATA_DIR"] = DataDir }
            });
            // With PORT 0 the server's first output line is the only place its address appears. If
            // that line holds no matching URL, url is empty.
            var url = Regex.Match(_server.StandardOutput.ReadLine() ?? "", @"http://127\.0\.0\.1:\d+/").Value;
            // Keeps draining the server's redirected output on a background thread, so a full pipe
            // cannot stall the server.
            new Thread(() => _server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();

            // Both the game server and the payment addresses point at the same local server, and
            // persistent data goes under the temporary data folder.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
            Environment.SetEnvironmentVariable("PAYMENT_URL", url);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataDir, "persistent"));
            // From here on every Console write also lands in _console, which Mark, ConsoleSince
            // and the timeout message read.
            Console.SetOut(new TeeWriter(_originalOut, _console));

            drataVio.App.OnStartRequest += () => _pendingRequests++;
            drataVio.App.OnEndRequest += () => _pendingRequests--;
            PlayerLoop.RegisterScene("LoadingScreen", Scenes.LoadingScreenScene.Build);
            PlayerLoop.RegisterScene("Game", Scenes.GameScene.Build);
            PlayerLoop.LoadScene("LoadingScreen");
            // Start-up counts as done only once the Game scene is active, the overlay exists and
            // the user model has loaded. It gets 30 seconds instead of the default 10.
            RunUntil(() => SceneManager.GetActiveScene().name == "Game" && scene.ui.UiController.overlay != null
                && drataVio.models.Models.user != null, 30);
        }

        // Runs frames, about 30 a second of game time, until the condition holds; fails after the given seconds.
        public void RunUntil(Func<bool> condition, double seconds = 10)
        {
            // Real time bounds the wait, while each frame advances game time by 1/30 s. On timeout
            // the assertion message carries the last console output.
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting; console:\n" + Tail());
                PlayerLoop.RunFrame(1f / 30);
                // The short sleep gives background work, such as network answers, time to come in
                // between frames.
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Waits by wall clock while stepping frames. The limit is five seconds beyond the wait, so
        /// the inner timeout trips only if frames stall.
        /// </summary>
        public void Run(double seconds)
        {
            var clock = Stopwatch.StartNew();
            RunUntil(() => clock.Elapsed.TotalSeconds >= seconds, seconds + 5);
        }

        // A command as the player types it; frames run until the answers it asked for have arrived.
        public void Do(string command)
        {
            // Run(0.2) lets the command's requests start and raise the counter before it is
            // checked. The final Run(0.1) lets the UI apply the answers.
            Commands.Execute(command, Console.Out);
            Run(0.2);
            RunUntil(() => _pendingRequests <= 0);
            Run(0.1);
        }

        /// <summary>
        /// Writes the named object's shown texts into a string rather than the console, so they do
        /// not enter the captured output.
        /// </summary>
        public string Show(string name)
        {
            var writer = new StringWriter();
            Commands.Show(name, writer);
            return writer.ToString();
        }

        // A user without a name gets the name screen over everything: the player chooses one first.
        public void Named()
        {
            // Does nothing when a name is already set, so tests may call it every time.
            if (string.IsNullOrEmpty(drataVio.models.Models.user.name))
            {
                scene.ui.UiController.overlay.ShowFullscreen("nameOrLogin");
                Do("set NameOrLogin.input Rocco");
                Do("call NameOrLogin.OnUsernameContinueClicked");
                RunUntil(() => !string.IsNullOrEmpty(drataVio.models.Models.user.name));
            }
        }

        // The first active object of that type, null when none is.
        public static T Active<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // Closes the dialog shown, giving its text.
        public static string CloseDialog()
        {
            // Fails if no dialog is visible, then reads its text before sliding it out.
            var dialog = Dialog.GetInstance();
            Assert.True(dialog.gameObject.activeSelf);
            var text = dialog.text.text;
            dialog.SlideOut();
            return text;
        }

        // What the console showed since the mark.
        public int Mark()
        {
            // Only the buffer length: a later ConsoleSince(mark) returns everything appended after
            // it.
            return _console.Length;
        }

        public string ConsoleSince(int mark)
        {
            return _console.ToString(mark, _console.Length - mark);
        }

        private string Tail()
        {
            // At most the last 4000 characters. A shorter buffer, say 1500 characters, gives start
            // 0 and length 1500, which is all of it.
            return _console.ToString(Math.Max(0, _console.Length - 4000), Math.Min(4000, _console.Length));
        }

        public void Dispose()
        {
            Console.SetOut(_originalOut);
            // The server may already have exited, so Kill is called only on a running process.
            if (!_server.HasExited)
            {
                _server.Kill();
            }
        }

        private static void Copy(string from, string to)
        {
            // A missing source folder is skipped, which makes the test project's data folder
            // optional.
            if (!Directory.Exists(from))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// Sends each write both to the real console and to the buffer. The lock keeps appends from
        /// different threads from interleaving inside the StringBuilder.
        /// </summary>
        private sealed class TeeWriter : TextWriter
        {
            private readonly TextWriter _out;
            private readonly StringBuilder _copy;

            public TeeWriter(TextWriter output, StringBuilder copy)
            {
                _out = output;
                _copy = copy;
            }

            public override Encoding Encoding => _out.Encoding;

            public override void Write(char value)
            {
                lock (_copy)
                {
                    _copy.Append(value);
                }
                _out.Write(value);
            }

            public override void Write(string value)
            {
                lock (_copy)
                {
                    _copy.Append(value);
                }
                _out.Write(value);
            }
        }
    }
}
