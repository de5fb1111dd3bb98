// Part of the Unity engine stand-in: Application (a desktop player on a reachable network) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        // The game's own desktop build target: a desktop player, as the stand-in is.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed here; Unity reports the device's current reachability, which can be
            // NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            // Fixed to English; Unity returns the operating system's language.
            get { return SystemLanguage.English; }
        }

        public static string bundleIdentifier
        {
            get { return "com.dratavio.mercenarywars"; }
        }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        // From the setting UNITY_PERSISTENT_DATA_PATH, else a folder under the temp dir; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "MercenaryWars");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL; Unity hands it to the system's browser or handler.
            Console.Out.WriteLine("Application.OpenURL: " + url);
            Console.Out.Flush();
        }

        public static void Quit()
        {
            Console.Out.WriteLine("Application.Quit");
            Console.Out.Flush();
            // Only writes a line and sets PlayerLoop.quitRequested; Unity closes the player
            // itself.
            PlayerLoop.quitRequested = true;
        }
    }
}
