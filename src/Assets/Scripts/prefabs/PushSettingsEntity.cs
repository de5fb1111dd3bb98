/*
 * Settings entity whose Refresh override only calls the base SettingsEntity refresh.
 */
namespace prefabs
{
    using drataVio.models;
    
    public class PushSettingsEntity : SettingsEntity
    {
        protected override void Refresh()
        {
            base.Refresh();
        }
    }
}
