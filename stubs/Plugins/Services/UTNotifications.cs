// Plain stand-in for UTNotifications (push and local notifications for Unity), a service that is not here: only the members the
// game calls. Once initialised it hands out one registration id of its own making, as a push provider does: made once per
// process and raised through OnSendRegistrationId at the next frame (UnityEngine.PlayerLoop.Post). No push ever arrives.
using System;
using UnityEngine;

namespace UTNotifications
{
    public sealed class Manager
    {
        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        // The provider name sent with the id.
        public const string ProviderName = "Desktop";

        private static readonly string RegistrationId = Guid.NewGuid().ToString("N");

        private static Manager _instance;

        private Manager()
        {
        }

        public static Manager Instance
        {
            get { return _instance ?? (_instance = new Manager()); }
        }

        public bool Initialized { get; private set; }

        public bool NotificationsEnabled { get; private set; } = true;

        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            PlayerLoop.Post(() =>
            {
                Debug.Log("UTNotifications: registration id " + RegistrationId + " (" + ProviderName + ")");
                var handler = OnSendRegistrationId;
                if (handler != null)
                {
                    handler(ProviderName, RegistrationId);
                }
            });
            return true;
        }

        public void SetNotificationsEnabled(bool enabled)
        {
            NotificationsEnabled = enabled;
        }
    }
}
