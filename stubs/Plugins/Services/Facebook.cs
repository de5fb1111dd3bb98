// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity), a service that is not here: it initialises, is never logged
// in, and a login or an app request answers cancelled. Only the members the game calls. Callbacks run at the next frame
// (UnityEngine.PlayerLoop.Post), as the SDK's come back later.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public class AccessToken
    {
        // Nobody is logged in: there is no current token.
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string TokenString { get; }
    }

    // What the SDK answers when the user closes its dialog: cancelled, no token.
    internal sealed class CancelledResult : ILoginResult, IAppRequestResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return true; } }
        public string RawResult { get { return "{\"cancelled\":true}"; } }
        public AccessToken AccessToken { get { return null; } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null,
            string authResponse = null)
        {
            PlayerLoop.Post(() =>
            {
                IsInitialized = true;
                Debug.Log("Facebook: initialised (stand-in: no Facebook on this device)");
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null,
            FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("Facebook: login cancelled (stand-in: no Facebook on this device)");
            PlayerLoop.Post(() =>
            {
                if (callback != null)
                {
                    callback(new CancelledResult());
                }
            });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("Facebook: app request cancelled (stand-in: no Facebook on this device)");
            PlayerLoop.Post(() =>
            {
                if (callback != null)
                {
                    callback(new CancelledResult());
                }
            });
        }
    }
}
