/*
 * Logs the user out and quits the application when the server confirms.
 */
namespace drataVio.core.actions
{
	public class LogoutUser : AbstractUpdate<DefaultResult>
	{
		public LogoutUser()
			: base("logoutUser")
		{
		}

        /// <summary>
        /// Quits directly without calling the base OnSuccess.
        /// </summary>
        protected override void OnSuccess(DefaultResult result)
        {
            UnityEngine.Application.Quit();
        }
	}
}
