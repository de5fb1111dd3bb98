using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace drataVio.core
{
	public sealed class DeviceIdentifier
	{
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

		public DeviceIdentifierStorage storage { get; private set; }

		private UdidType udidType;

		private string udid;

		public DeviceIdentifier(UdidType udidType, string udid)
		{
			this.udidType = udidType;
			this.udid = udid;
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

		public string GetToken()
		{
			if (!storage.IsSameDevice() || storage.token == null)
			{
				return string.Empty;
			}
			return storage.token ?? string.Empty;
		}

		public bool MaybeUpdate(string newToken)
		{
			return storage.MaybeUpdate(this, newToken);
		}

		public static DeviceIdentifier Get()
		{
			return GenerateAndroidDeviceUniqueIdentifier();
		}

		private static DeviceIdentifier GenerateAndroidDeviceUniqueIdentifier()
		{
			DeviceIdentifier result = null;
			result = GetAndroidDeviceIdentifier();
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
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass androidJavaClass2 = new AndroidJavaClass("android.content.Context");
			string staticStringField = androidJavaClass2.GetStatic<string>("TELEPHONY_SERVICE");
			AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getSystemService", new object[1]
			{
				staticStringField
			});
			string text = string.Empty;
			try
			{
				text = androidJavaObject2.Call<string>("getDeviceId");
			}
			catch (Exception)
			{
				return null;
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return new DeviceIdentifier(UdidType.OWN_DEVICE_ID, GetMd5Hash(text));
		}

		private static DeviceIdentifier GetAndroidIdentifier()
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass androidJavaClass2 = new AndroidJavaClass("android.provider.Settings$Secure");
			string staticStringField = androidJavaClass2.GetStatic<string>("ANDROID_ID");
			AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getContentResolver", new object[0]);
			string text = androidJavaClass2.CallStatic<string>("getString", new object[2]
			{
				androidJavaObject2,
				staticStringField
			});
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return new DeviceIdentifier(UdidType.OWN_ANDROID_ID, GetMd5Hash(text));
		}

		private static DeviceIdentifier GetAndroidMacAddressIdentifier()
		{
			string text = string.Empty;
			try
			{
				StreamReader streamReader = new StreamReader("/sys/class/net/wlan0/address");
				text = streamReader.ReadLine();
				streamReader.Close();
			}
			catch (Exception)
			{
				return null;
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return new DeviceIdentifier(UdidType.OWN_MAC, GetMd5Hash(text.Replace(":", string.Empty)));
		}

		private static DeviceIdentifier RandomIdentifier(int length)
		{
			System.Random random = new System.Random();
			return new DeviceIdentifier(UdidType.OWN_RANDOM, GetMd5Hash(random.NextDouble().ToString()));
		}

		private static string GetMd5Hash(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				throw new ArgumentException("input string is empty");
			}
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] array = mD5CryptoServiceProvider.ComputeHash(Encoding.Default.GetBytes(input));
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
	}
}
