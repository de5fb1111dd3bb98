// Part of the Unity engine stand-in: SystemInfo and QualitySettings, a plain stand-in of this machine as a desktop device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        // A desktop's graphics take every format the game asks about.
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return true;
        }

        // Megabytes of memory of the stand-in device.
        public static int systemMemorySize
        {
            get { return 4096; }
        }

        public static string deviceModel
        {
            get { return "Stand-in PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        // This machine's id: the SHA-1 of its name in hexadecimal (40 characters, as Unity's desktop ids), the same on
        // every run.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceUniqueIdentifier == null)
                {
                    using (var sha1 = SHA1.Create())
                    {
                        var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes("MercenaryWars/" + Environment.MachineName));
                        var sb = new StringBuilder(hash.Length * 2);
                        foreach (var b in hash)
                        {
                            sb.Append(b.ToString("x2"));
                        }
                        _deviceUniqueIdentifier = sb.ToString();
                    }
                }
                return _deviceUniqueIdentifier;
            }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public static class QualitySettings
    {
        private static int _level = 3;

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            _level = index;
        }

        public static int GetQualityLevel()
        {
            return _level;
        }
    }
}
