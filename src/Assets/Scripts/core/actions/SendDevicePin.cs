/*
 * Asks for a device PIN, sending Unity's device unique identifier together with the email.
 */
using System;

using UnityEngine;

namespace drataVio.core.actions
{
	public class SendDevicePin : AbstractUpdate<DefaultResult>
	{
		public SendDevicePin(String email)
			: base("sendDevicePin")
		{
			AddField("udid", SystemInfo.deviceUniqueIdentifier);
			AddField("email", email);
		}
	}
}
