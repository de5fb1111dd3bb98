/*
 * Sends a support request with email, category, subcategory and message. On success it hides the
 * open window and shows a localized confirmation dialog.
 */
using System;

using prefabs;
using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class RequestSupport : AbstractUpdate<DefaultResult>
	{
		public RequestSupport(String email, String category, String subcategory, String message)
			: base("requestSupport")
		{
			AddField("email", email);
			AddField("message", message);
			AddField("category", category);
			AddField("subcategory", subcategory);
		}

		protected override void OnSuccess(DefaultResult result)
		{
			Window.Hide(true);
			Dialog.Show(Models.i18n.Get("support.page.ticket.title"), Models.i18n.Get("support.page.ticket.sent"));
		}
	}
}
