/*
 * Defines named on/off settings, each registered by name in a static table when created, with a
 * Changed event for listeners. Device-local settings persist in PlayerPrefs; user settings live in
 * Models.user.settings, are sent to the server when set, and also fire when a User change alters
 * their value.
 */
using drataVio.core.actions;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace drataVio.models.types {
    public abstract class Settings {
        /// <summary>
        /// Declared before the definitions below because static initializers run in text order;
        /// each constructor writes into this table, which would still be null if it came later.
        /// </summary>
        public static readonly Dictionary<String, Settings> instance = new Dictionary<String, Settings>();

        #region Definitions
		public static readonly Settings MUSIC = new LocalSetting("music", true);
        public static readonly Settings SOUND = new LocalSetting("sound", true);
        public static readonly Settings BUILDING_LEVEL = new LocalSetting("buildingLevel", false);
        
		public static readonly Settings PUSH_MESSAGES = new UserSetting("pushMessages", true);
        public static readonly Settings FRIENDLIST = new UserSetting("friendlist", true);
        
        public static readonly Settings CHAT_OVERLAY = new LocalSetting("chat", true);
        public static readonly Settings CHAT_GLOBAL = new LocalSetting("chat_global", true);
        #endregion
        
        protected readonly string name;
        protected readonly bool defaultValue;
        
        public delegate void SettingChanged(bool isEnabled);
		public event SettingChanged Changed;

        protected Settings (string name, bool defaultValue) {
            this.name = name;
            this.defaultValue = defaultValue;
            // A later setting with the same name replaces the earlier one in the table.
            instance[name] = this;
        }

        public override string ToString() { return name; }
        public abstract bool IsEnabled();
        public abstract void SetValue(bool value);
        public void ToggleValue() { SetValue(!IsEnabled()); }

		protected void FireChanged(bool value) {
			if (Changed != null) Changed(value);
        }

        #region implementation
		private sealed class LocalSetting : Settings {
			private const string NAMESPACE = "setting";
			private readonly string _key; //to minimize time spend building strings... 

			/// <summary>
			/// The key is "setting_" plus the name; the default goes to PlayerPrefs as 0 or 1 and
			/// is returned while the key is absent.
			/// </summary>
			public LocalSetting(string name, bool defaultValue) : base(name, defaultValue) { _key = "setting_"+name; }
			public override bool IsEnabled() { return Convert.ToBoolean(PlayerPrefs.GetInt(_key, Convert.ToInt32(defaultValue))); }

            public override void SetValue(bool value) {
                PlayerPrefs.SetInt(_key, Convert.ToInt32(value));
                // Saving here writes the value out before listeners run.
                PlayerPrefs.Save();

                FireChanged(value);
            }
        }
        
        private sealed class UserSetting : Settings {
            private bool _value;

            public UserSetting(string name, bool defaultValue) : base(name, defaultValue) {
                // Created during static initialization, so every user setting watches User changes
                // from then on.
                User.Changed += UserChanged;
            }

            private void UserChanged(object sender, ChangedArgs<User> e) {
                var newValue = IsEnabled();
                // _value starts false, so the first User change fires only for settings that read
                // true; later changes fire only on a real flip.
                if (newValue != _value) {
                    _value = newValue;
                    FireChanged(_value);
                }
            }

            public override bool IsEnabled() {
                bool value;
                if (Models.user.settings.TryGetValue(name, out value)) {
                    return value;
                }
                
                return defaultValue;
            }

            public override void SetValue(bool value)
            {
                if (Models.user.settings.ContainsKey(name)) {
                    Models.user.settings[name] = value;
                } else {
                    Models.user.settings.Add(name, value);
                }
                // Caching first stops the next User change from firing the same value again.
                _value = value;

                // Sends "1" or "0" to the server, then notifies listeners.
                new ModifyUser(name, value ? "1" : "0").Run();
                FireChanged(value);
            }
        }
        #endregion
    }
}
