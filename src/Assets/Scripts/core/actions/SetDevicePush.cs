/*
 * Registers the device for push with a provider name and a registration ID.
 */
namespace drataVio.core.actions
{
    public class SetDevicePush : AbstractUpdate<DefaultResult>
    {
        public SetDevicePush(string providerName, string registrationId)
            : base("setDevicePush")
        {
            AddField("providerName", providerName);
            AddField("registrationId", registrationId);
        }
    }
}
