/*
 * Registers the builders for the LoadingScreen and Game scenes, loads LoadingScreen and then
 * drives frames at a fixed step. A background thread reads standard input into a blocking queue
 * while the main loop runs one frame and then takes at most one line, once the wait set by the
 * last command has passed. The loop ends when a quit is requested, when a command returns a
 * negative wait, or when input has ended and the queue is empty. ApplicationQuit runs after the
 * loop in each of these cases.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
    // Unity's part: registers the game's two scenes, loads LoadingScreen, runs about 30 frames a second
    // and carries out the commands typed on standard input between frames.
    public static class Program
    {
        /// <summary>
        /// Each frame is advanced by this fixed step, whatever time the frame really took.
        /// </summary>
        private const float FRAME_SECONDS = 1f / 30;

        public static int Main()
        {
            PlayerLoop.RegisterScene("LoadingScreen", Scenes.LoadingScreenScene.Build);
            PlayerLoop.RegisterScene("Game", Scenes.GameScene.Build);
            PlayerLoop.LoadScene("LoadingScreen");

            var lines = new BlockingCollection<string>();
            // A background thread does not keep the process alive while it is blocked in ReadLine,
            // and CompleteAdding at end of input lets the loop finish once every line is taken.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            var waitUntil = 0.0;
            while (!PlayerLoop.QuitRequested)
            {
                PlayerLoop.RunFrame(FRAME_SECONDS);

                // The wait is measured on the wall clock, so after "wait 2" about sixty frames run
                // before the next line is read.
                if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    if (lines.TryTake(out var line))
                    {
                        Console.WriteLine("> " + line);
                        try
                        {
                            var wait = Commands.Execute(line, Console.Out);
                            if (wait < 0)
                            {
                                break;
                            }
                            waitUntil = clock.Elapsed.TotalSeconds + wait;
                        }
                        catch (Exception e)
                        {
                            // Errors from reflected calls arrive wrapped, so the inner exception's
                            // message is printed when there is one; the loop then keeps going.
                            Console.WriteLine("! " + (e.InnerException ?? e).Message);
                        }
                    }
                    else if (lines.IsCompleted)
                    {
                        break;
                    }
                }

                // The sleep comes after the frame's work, so real frames run somewhat slower than
                // thirty a second.
                Thread.Sleep(TimeSpan.FromSeconds(FRAME_SECONDS));
            }

            PlayerLoop.ApplicationQuit();
            return 0;
        }
    }
}
