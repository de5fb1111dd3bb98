/*
 * Handles failures of typed requests by logging each kind, and informs the user where possible.
 * JSON errors trigger the app's internal error display, and server errors open a localized dialog.
 */
using System;

using UnityEngine;

using drataVio.models;

namespace drataVio.core.actions
{
    public sealed class LogErrorHandler<T> : AbstractErrorHandler<T> where T : Result
    {
        public override void OnHttpError(SocketConnection.HttpSocketResponse response)
        {
            // A null response is logged as a timeout; otherwise the status code is logged.
            Debug.LogError("http error - status = " + (response == null ? "timeout" : response.statusCode.ToString()));
        }

        public override void OnJsonError(Exception exception)
        {
            Debug.LogError("json error - " + exception.Message);
            App.instance.ShowInternalJsonError();
        }

        public override void OnError(Response<T> response)
        {
            Debug.LogError("error - " + response.result.msg);

            // Without loaded translations the dialog cannot be titled, so only the log entry is
            // written.
            if (Models.i18n == null)
                return;

            // Shows the server's message when it is non-empty, else the generic errServerGeneral
            // text.
            if (!String.IsNullOrEmpty(response.result.msg))
                Dialog.Show(Models.i18n.Get("error"), response.result.msg);
            else
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("errServerGeneral"));
        }
    }
}
