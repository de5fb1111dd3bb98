/*
 * Persists the last token together with the identifier type, udid, app version and device model as
 * JSON in deviceIdentifier.data. TryReadFromFile falls back to an empty record when no file
 * exists. MaybeUpdate saves only when the token, type, udid or app version differs; the device
 * model is refreshed on each save but not compared. IsSameDevice treats an empty stored model as a
 * match.
 */
using UnityEngine;
using drataVio.core;

namespace drataVio.core
{
	public sealed class DeviceIdentifierStorage
	{
		private const string FILE_NAME = "deviceIdentifier.data";

		public string token = string.Empty;

		public string udidType = string.Empty;

		public string udid = string.Empty;

		public string clientVersion = string.Empty;

		public string deviceModel = string.Empty;

		public static DeviceIdentifierStorage TryReadFromFile()
		{
			return new FileSerializer<DeviceIdentifierStorage>().Load(FILE_NAME) ?? new DeviceIdentifierStorage();
		}

		public bool MaybeUpdate(DeviceIdentifier deviceIdentifier, string newToken)
		{
			if (token == newToken && udidType == deviceIdentifier.GetUdidType() && udid == deviceIdentifier.GetUdid() && clientVersion == App.APP_VERSION)
			{
				return false;
			}
			token = newToken;
			udidType = deviceIdentifier.GetUdidType();
			udid = deviceIdentifier.GetUdid();
			clientVersion = App.APP_VERSION;
			deviceModel = SystemInfo.deviceModel;
			new FileSerializer<DeviceIdentifierStorage>().Save(FILE_NAME, this);
			return true;
		}

		public bool IsSameDevice()
		{
			return string.IsNullOrEmpty(deviceModel) || deviceModel == SystemInfo.deviceModel;
		}
	}
}
