/*
 * Chooses a per-device identifier, hashes it, and pairs it with a token kept on disk. Get tries
 * four sources in order and takes the first that yields a non-empty string: the telephony device
 * ID, the secure Android ID, the wlan0 MAC address, and finally a random number. Each value is
 * MD5-hashed to lowercase hex and tagged with the UdidType that names its source. Every
 * constructed instance loads DeviceIdentifierStorage from file. GetToken reads that stored record,
 * and MaybeUpdate may rewrite it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace drataVio.core
{
	public sealed class DeviceIdentifier
	{
		/// <summary>
		/// Closed set of source tags. The constructor is private to this nested class, so only
		/// these five instances exist, and ToString gives the tag returned by GetUdidType.
		/// </summary>
		public sealed class UdidType
		{
			public static readonly UdidType OWN_DEVICE_ID = new UdidType("ownDeviceID");

			public static readonly UdidType OWN_ANDROID_ID = new UdidType("ownAndroidID");

			public static readonly UdidType OWN_MAC = new UdidType("ownMac");

			public static readonly UdidType OWN_RANDOM = new UdidType("ownRandom");

			public static readonly UdidType UNITY = new UdidType("unity");

			private readonly string name;

			private UdidType(string name)
			{
				this.name = name;
			}

			public override string ToString()
			{
				return name;
			}
		}

		/// <summary>
		/// Record loaded from file when the instance is built. GetToken reads it, and MaybeUpdate
		/// changes and saves it.
		/// </summary>
		public DeviceIdentifierStorage storage { get; private set; }

		private UdidType udidType;

		private string udid;

		public DeviceIdentifier(UdidType udidType, string udid)
		{
			this.udidType = udidType;
			this.udid = udid;
			// Reads the file again on each construction, including for every probe in the fallback
			// chain that succeeds.
			storage = DeviceIdentifierStorage.TryReadFromFile();
		}

		public string GetUdidType()
		{
			return udidType.ToString();
		}

		public string GetUdid()
		{
			return udid;
		}

		/// <summary>
		/// Returns empty when the stored device model differs from the current one, so a data file
		/// that ends up on another model yields no token.
		/// </summary>
		public string GetToken()
		{
			if (!storage.IsSameDevice() || storage.token == null)
			{
				return string.Empty;
			}
			return storage.token ?? string.Empty;
		}

		/// <summary>
		/// True only when storage found a difference and rewrote its file.
		/// </summary>
		public bool MaybeUpdate(string newToken)
		{
			return storage.MaybeUpdate(this, newToken);
		}

		public static DeviceIdentifier Get()
		{
			return GenerateAndroidDeviceUniqueIdentifier();
		}

		/// <summary>
		/// Each probe returns null to mean "try the next one". The random fallback always produces
		/// a non-empty hash, so this method never returns null.
		/// </summary>
		private static DeviceIdentifier GenerateAndroidDeviceUniqueIdentifier()
		{
			DeviceIdentifier result = GetAndroidDeviceIdentifier();
			if (result != null)
			{
				return result;
			}
			result = GetAndroidIdentifier();
			if (result != null)
			{
				return result;
			}
			result = GetAndroidMacAddressIdentifier();
			if (result != null)
			{
				return result;
			}
			return RandomIdentifier(32);
		}

		private static DeviceIdentifier GetAndroidDeviceIdentifier()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass contextClass = new AndroidJavaClass("android.content.Context");
			string telephonyService = contextClass.GetStatic<string>("TELEPHONY_SERVICE");
			AndroidJavaObject telephonyManager = activity.Call<AndroidJavaObject>("getSystemService", new object[1]
			{
				telephonyService
			});
			string deviceId = string.Empty;
			// Any exception from getDeviceId moves on to the next source instead of failing Get.
			try
			{
				deviceId = telephonyManager.Call<string>("getDeviceId");
			}
			catch (Exception)
			{
				return null;
			}
			if (string.IsNullOrEmpty(deviceId))
			{
				return null;
			}
			// Only the MD5 hash of the raw ID is kept, never the ID itself.
			return new DeviceIdentifier(UdidType.OWN_DEVICE_ID, GetMd5Hash(deviceId));
		}

		private static DeviceIdentifier GetAndroidIdentifier()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			string androidIdName = secure.GetStatic<string>("ANDROID_ID");
			AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver", new object[0]);
			string androidId = secure.CallStatic<string>("getString", new object[2]
			{
				contentResolver,
				androidIdName
			});
			if (string.IsNullOrEmpty(androidId))
			{
				return null;
			}
			return new DeviceIdentifier(UdidType.OWN_ANDROID_ID, GetMd5Hash(androidId));
		}

		private static DeviceIdentifier GetAndroidMacAddressIdentifier()
		{
			string macAddress = string.Empty;
			try
			{
				// Reads only the first line of the sysfs file. A missing or unreadable file
				// throws, which is treated as no MAC.
				StreamReader reader = new StreamReader("/sys/class/net/wlan0/address");
				macAddress = reader.ReadLine();
				reader.Close();
			}
			catch (Exception)
			{
				return null;
			}
			if (string.IsNullOrEmpty(macAddress))
			{
				return null;
			}
			// Colons are stripped before hashing, so "aa:bb:cc:dd:ee:ff" is hashed as
			// "aabbccddeeff".
			return new DeviceIdentifier(UdidType.OWN_MAC, GetMd5Hash(macAddress.Replace(":", string.Empty)));
		}

		private static DeviceIdentifier RandomIdentifier(int length)
		{
			System.Random random = new System.Random();
			// A new random value is drawn on every call, so this source gives a different udid
			// each time Get falls through to it.
			return new DeviceIdentifier(UdidType.OWN_RANDOM, GetMd5Hash(random.NextDouble().ToString()));
		}

		/// <summary>
		/// Hashes the Encoding.Default bytes of the input and writes each of the 16 digest bytes as
		/// two lowercase hex digits, giving 32 characters; for example, byte 0x0A becomes "0a".
		/// Empty input throws, which is why every caller checks for empty first.
		/// </summary>
		private static string GetMd5Hash(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				throw new ArgumentException("input string is empty");
			}
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(input));
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				stringBuilder.Append(hash[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
	}
}
