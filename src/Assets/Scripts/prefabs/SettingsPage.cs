/*
 * A Page whose title is the localized "settings" string.
 */
using drataVio.models;

namespace prefabs
{
    public class SettingsPage : Page
    {
        public override string GetTitle()
        {
            return Models.i18n.Get("settings");
        }
    }
}
