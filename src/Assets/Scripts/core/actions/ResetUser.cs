/*
 * Resets the user's account and quits the application after the base success handling has run.
 */
namespace drataVio.core.actions
{
    public class ResetUser : AbstractUpdate<DefaultResult>
    {
        public ResetUser() : base("resetUser") { }

        protected override void OnSuccess(DefaultResult result)
        {
            base.OnSuccess(result);
            UnityEngine.Application.Quit();
        }
    }
}
