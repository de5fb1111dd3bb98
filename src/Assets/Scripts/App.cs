/*
 * Acts as the app root object that lives across scene loads. On Awake it sets the thread culture
 * from a stored or system language, starts crash reporting and the platform helpers, and seeds the
 * model change sources from cached files. On Start it opens the socket connection; once connected,
 * it registers for push tokens and queues the news and battle notices. SendSocketRequest is the
 * request path: it waits until network, socket and device token are present, then sends the
 * action, checks the status code, deserializes the JSON into Response<T>, calls the action's
 * handlers and records the outcome for monitoring. Failures on that path are sent back to the
 * server through ReportClientError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.SceneManagement;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene;
using scene.ui;
using scene.ui.overlay.fullscreen;

using prefabs;

using Newtonsoft.Json;
using SocketIO;


namespace drataVio
{

    public class App : MonoBehaviour
    {

        /// <summary>
        /// Read once when the type initializes; the environment variable, when set, replaces the
        /// built-in server address.
        /// </summary>
        public static readonly Uri BASE_URL = new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-server.example/");
        public static readonly string UNITY_ID = "YOUR_UNITY_PROJECT_ID";
        public static readonly string APP_VERSION = "1.0.7";

        public static readonly TimeSpan REQUEST_TIMEOUT = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Offset added to the local UTC clock by ServerNow; it starts at zero, so ServerNow equals
        /// DateTime.UtcNow until something assigns it.
        /// </summary>
        public static TimeSpan serverTimeDelta = new TimeSpan(0);

        /// <summary>
        /// Set in Awake to the App that ran it last.
        /// </summary>
        public static App instance;

        public static TimerController.Timer paymentTimer;

        public LoadingScreenController loadingScreenController;
        public ErrorController errorController;
        public DeviceIdentifier deviceIdentifier;
        /// <summary>
        /// Any later SendSocketRequest call stops this coroutine first, whether or not the new
        /// request itself has to wait.
        /// </summary>
        Coroutine _waitingRequestCoroutine;

        #region Events

        public delegate void StartRequestDelegate();
        public static event StartRequestDelegate OnStartRequest;

        public delegate void EndRequestDelegate();
        public static event EndRequestDelegate OnEndRequest;

        #endregion

        /// <summary>
        /// Example: with serverTimeDelta at +2 s, a local UTC time of 12:00:00 gives 12:00:02.
        /// </summary>
        public static DateTime ServerNow
        {
            get
            {
                return DateTime.UtcNow.Add(serverTimeDelta);
            }
        }

        /// <summary>
        /// Returns the culture of the calling thread, which SetLocale assigns on the thread that
        /// runs Awake.
        /// </summary>
        public static CultureInfo Locale
        {
            get
            {
                return System.Threading.Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// Maps the device's system language to a two-letter code, stores it under the "language"
        /// key and returns it; any unlisted language, such as Dutch, becomes "en".
        /// </summary>
        string SetLanguage()
        {
            // Generate locale and set proper charset
            switch (Application.systemLanguage)
            {
                case SystemLanguage.German:
                    PlayerPrefs.SetString("language", "de");
                    break;
                case SystemLanguage.French:
                    PlayerPrefs.SetString("language", "fr");
                    break;
                case SystemLanguage.Italian:
                    PlayerPrefs.SetString("language", "it");
                    break;
                case SystemLanguage.Portuguese:
                    PlayerPrefs.SetString("language", "pt");
                    break;
                case SystemLanguage.Russian:
                    PlayerPrefs.SetString("language", "ru");
                    break;
                case SystemLanguage.Spanish:
                    PlayerPrefs.SetString("language", "es");
                    break;
                case SystemLanguage.Turkish:
                    PlayerPrefs.SetString("language", "tr");
                    break;
                default:
                    PlayerPrefs.SetString("language", "en");
                    break;
            }
            return PlayerPrefs.GetString("language");
        }

        /// <summary>
        /// Prefers a language already stored in PlayerPrefs and only derives one from the system
        /// language when none is stored, so a saved value outlives later system changes. Example:
        /// "pt" yields pt-PT, while any unknown code yields en-US.
        /// </summary>
        CultureInfo GetLocale()
        {
            string lang = PlayerPrefs.GetString("language");
            if (string.IsNullOrEmpty(lang))
                lang = SetLanguage();

            switch (lang)
            {
                case "de":
                    return CultureInfo.CreateSpecificCulture("de-DE");
                case "fr":
                    return CultureInfo.CreateSpecificCulture("fr-FR");
                case "it":
                    return CultureInfo.CreateSpecificCulture("it-IT");
                case "pt":
                    return CultureInfo.CreateSpecificCulture("pt-PT");
                case "ru":
                    return CultureInfo.CreateSpecificCulture("ru-RU");
                case "es":
                    return CultureInfo.CreateSpecificCulture("es-ES");
                case "tr":
                    return CultureInfo.CreateSpecificCulture("tr-TR");
                default:
                    return CultureInfo.CreateSpecificCulture("en-US");
            }
        }

        /// <summary>
        /// Both the formatting culture and the UI culture are set, so number and date formatting
        /// and resource lookups follow the same language.
        /// </summary>
        void SetLocale()
        {
            var locale = GetLocale();
            Thread t = Thread.CurrentThread;
            t.CurrentCulture = locale;
            t.CurrentUICulture = locale;
        }

        private static Dictionary<string, int> _taskStackBuilder;

        /// <summary>
        /// Runs before Start, so the locale, models and cached data are in place before Start's
        /// socket callback reads Models.user.
        /// </summary>
        void Awake()
        {
            // Reduce background loading performance
            Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;

            instance = this;

            // Keeps this object alive across scene loads, so the instance and its inspector
            // references remain valid after the switch from LoadingScreen to Game.
            DontDestroyOnLoad(this);

            CrashReporting.Init(UNITY_ID, APP_VERSION, SystemInfo.deviceUniqueIdentifier);

            SetLocale();

            FacebookHelper.Init();
            PlayPlatformHelper.Connect();


            Models.InitManager();
            Payment.Init();

            // Handlers are attached before SetData, so any change event raised by the initial data
            // already reaches them.
            ChangeEventSource<Constants>.Changed += OnConstantsChanged;
            ChangeEventSource<Localization>.Changed += OnLocalizationChanged;
            ChangeEventSource<models.All>.Changed += OnAllChanged;

            // To obtain "last" data
            ChangeEventSource<Constants>.SetData(Constants.TryReadFromFile());
            ChangeEventSource<Localization>.SetData(Localization.TryReadFromFile());
            // A fresh All is set rather than a cached one; only Constants and Localization are
            // read from file.
            ChangeEventSource<models.All>.SetData(new models.All());


            deviceIdentifier = DeviceIdentifier.Get();
            models.chat.Chat.Init();
        }


        /// <summary>
        /// Called from the socket connect callback in Start, so the registration action it sends is
        /// created once a connection exists.
        /// </summary>
        void HandlePush()
        {
            UTNotifications.Manager.Instance.Initialize(false);

            // triggers when 1. app is loaded and UTN knows registrationId or 2. when registrationId changes
            // sending providerName like "GCM" and registrationId that needs to be sent to server.
            UTNotifications.Manager.Instance.OnSendRegistrationId += (providerName, registrationId) =>
            {
                new SetDevicePush(providerName, registrationId).Run();
            };

            // OnApplicationPause turns notifications back on while the app is paused.
            UTNotifications.Manager.Instance.SetNotificationsEnabled(false);  // prevents pushs from appearing at the upper bar of our android app
        }

        /// <summary>
        /// All post-connect setup lives in the callback passed to SocketConnection.Init. The news
        /// and battle notices are not shown directly but attached to UiController.InitializedEvent.
        /// Nothing user-related runs when Models.user is null.
        /// </summary>
        void Start()
        {
            SocketConnection.Init(BASE_URL, () =>
            {
                HandlePush();

                if (Models.user != null)
                {
                    Payment.Refresh();

                    if (Models.user.numUnreadNews > 0)
                    {
                        UiController.InitializedEvent += delegate()
                        {
                            Window.Show("news");
                        };
                    }

                    if (Models.user.numUnreadBattles > 0)
                    {
                        UiController.InitializedEvent += delegate ()
                        {
                            UiController.overlay.feedback.AddFeedbackMessage(Models.i18n.Get("feedback.battleReports.unread"), delegate ()
                            {
                                new MarkBattlesRead().Run();
                            });
                        };
                    }
                }

                // Only the LoadingScreen scene moves on to the game here; in other scenes the
                // connection is made without any scene change.
                if (SceneManager.GetActiveScene().name == "LoadingScreen")
                {
                    loadingScreenController.StartGame();
                }
            });
        }

        #region Pause

        /// <summary>
        /// Notifications are enabled while paused and disabled again on resume, so pushes reach the
        /// system bar only while the app is in the background.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            UTNotifications.Manager.Instance.SetNotificationsEnabled(pauseStatus);

            if (pauseStatus == false)
            {
                // Resume facebook
                FacebookHelper.OnResume();

                // Refresh timers on focus
                ChangeEventSource<Town>.MaybeFireChanged(null, Models.town, null);
                ChangeEventSource<Wares>.MaybeFireChanged(null, Models.wares, null);
                ChangeEventSource<Map>.MaybeFireChanged(null, Models.map, null);
            }
        }

        #endregion

        #region Model Data Management

        void OnConstantsChanged(object sender, ChangedArgs<Constants> e)
        {
            // Saves only on an upgrade to a strictly higher version. With no old value, as on the
            // first load, nothing is written, and equal or lower versions are not written either.
            // Example: 4 to 5 saves, 5 to 5 does not.
            if (e.Old != null && e.Old.version < e.Now.version)
            {
                Debug.Log("writing con - updated " + e.Old.version + " to " + e.Now.version);
                e.Now.SaveToFile();
            }
        }

        void OnLocalizationChanged(object sender, ChangedArgs<Localization> e)
        {
            if (e.Old != null && e.Old.version < e.Now.version)
            {
                Debug.Log("writing i18n - updated " + e.Old.version + " to " + e.Now.version);
                e.Now.SaveToFile();
            }
        }

        void OnAllChanged(object sender, ChangedArgs<models.All> e)
        {
            Debug.Log("reading all - updated to version " + e.Now.version);
        }

        #endregion

        #region Request

        /// <summary>
        /// Shows the network warning at most once on entry, then polls each frame until both
        /// network and socket are up, and retries through SendSocketRequest, which runs all of its
        /// checks again.
        /// </summary>
        IEnumerator WaitForNetworkAndSocket<T>(RequestAction<T> action) where T : Result
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                ShowNetworkNotReachable();

            while (Application.internetReachability == NetworkReachability.NotReachable || !SocketConnection.IsConnected())
                yield return null;

            HideNetworkNotReachable();

            SendSocketRequest<T>(action);
        }

        /// <summary>
        /// Polls each frame until the device token is non-empty, then resends. This coroutine is
        /// not stored in _waitingRequestCoroutine, so a later call does not stop it.
        /// </summary>
        IEnumerator WaitForToken<T>(RequestAction<T> action) where T : Result
        {
            while (String.IsNullOrEmpty(deviceIdentifier.GetToken()))
                yield return null;

            SendSocketRequest(action);
        }

        /// <summary>
        /// Checks run in order, network and socket first, then the token, then the send, so a
        /// request only goes out once all are present. InitApp is the one action sent without a
        /// token.
        /// </summary>
        public void SendSocketRequest<T>(RequestAction<T> action) where T : Result
        {
            // A newer call cancels any request still waiting for network, and that earlier action
            // is not sent by the stopped coroutine.
            if (_waitingRequestCoroutine != null)
                StopCoroutine(_waitingRequestCoroutine);

            if (Application.internetReachability == NetworkReachability.NotReachable
                || !SocketConnection.IsConnected())
            {
                _waitingRequestCoroutine = StartCoroutine(WaitForNetworkAndSocket(action));
                return;
            }

            var token = deviceIdentifier.GetToken();
            if (string.IsNullOrEmpty(token) && !(action is InitApp))
            {
                StartCoroutine(WaitForToken(action));
                return;
            }

            try
            {
                // OnStartRequest fires just before sending. OnEndRequest follows either in the
                // response callback or in the outer catch below.
                if (OnStartRequest != null)
                    OnStartRequest();


                DateTime start = DateTime.UtcNow;

                SocketConnection.SendHttpRequest(action, response =>
                {
                    // A null response leaves both values null, which the first check below treats
                    // as a transport failure.
                    int? statusCode = response == null ? (int?)null : response.statusCode;
                    string rawJson = response == null ? null : response.GetDecompressedResponse();

                    // Fired before the result is handled, so end listeners run even when the
                    // handling below returns early or throws.
                    if (OnEndRequest != null)
                        OnEndRequest();

                    try
                    {
                        // Check statusCode == null / timeout / no connection, show retry
                        if (!statusCode.HasValue)
                        {
                            action.OnHttpError(response);
                            return;
                        }
                        else if (statusCode.Value == 409) // Conflict - i.e. concurrent transaction, current operation canceled
                        {
                            Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("requestConflict"));
                            action.OnHttpError(response);
                            return;
                        }
                        else if (statusCode.Value < 200 || statusCode.Value > 299)
                        {
                            action.OnHttpError(response);

                            return;
                        }

                        Response<T> answer;
                        try
                        {
                            // MissingMemberHandling.Error makes any JSON field without a matching
                            // member throw. TypeNameHandling.Auto resolves embedded type names
                            // through the action's own binder. A JsonException here only reaches
                            // OnJsonError and is not reported to the server.
                            answer = JsonConvert.DeserializeObject<Response<T>>(rawJson, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Error,
                                TypeNameHandling = TypeNameHandling.Auto,
                                Binder = action.GetBinder()
                            });
                        }
                        catch (JsonException e)
                        {
                            action.OnJsonError(e);
                            return;
                        }

                        // Only the exact status string "ok" counts as success; any other value
                        // goes to OnError.
                        if (answer.result.status == "ok")
                        {
                            action.OnSuccess(answer);
                        }
                        else
                        {
                            Debug.Log("server says it failed");
                            action.OnError(answer);
                        }

                        // Logs whole seconds when the Seconds component is at least one, otherwise
                        // milliseconds.
                        TimeSpan delta = DateTime.UtcNow - start;

                        if (delta.Seconds > 0)
                            Debug.Log("performing " + action.GetFields()["action"] + " took " + delta.Seconds + "s");
                        else
                            Debug.Log("performing " + action.GetFields()["action"] + " took " + delta.Milliseconds + "ms");
                    }
                    catch (Exception e)
                    {
                        // Also catches exceptions thrown by OnSuccess, OnError and OnHttpError,
                        // not only by parsing, and reports them with the raw JSON attached; the
                        // early return skips monitoring.
                        action.OnJsonError(e);
                        ReportClientError("OnRequestSuccess", e, action, rawJson);
                        return;
                    }


                    Debug.Log(rawJson);

                    #region Monitoring

                    // Reached only when the handling above finished without an early return; the
                    // body is parsed a second time, as StatusResult.
                    string value = null;
                    StatusResult statusResult = null;

                    try
                    {
                        statusResult = JsonConvert.DeserializeObject<StatusResult>(rawJson);
                        value = JsonUtility.ToJson(statusResult.balancing).Replace(Environment.NewLine, " ");
                        // Example: a 25-character value becomes its first 19 characters plus
                        // "...", 22 in all.
                        if (value.Length > 20)
                            value = value.Substring(0, 19) + "...";
                    }
                    catch (Exception e)
                    {
                        string flatJson = rawJson.Replace(Environment.NewLine, " ");
                        Debug.Log("performing failed - no monitoring for: " + flatJson.Substring(0, Math.Min(20, flatJson.Length)) + "... error:" + e.Message);
                        return;
                    }

                    // A message from the server is preferred; without one, the shortened balancing
                    // value is recorded instead.
                    if (statusResult != null && !statusResult.success)
                    {
                        if (statusResult.message != null)
                        {
                            Monitoring.SetActionFailed(action.GetFields()["action"], new MonitoringMessage(statusResult.code, statusResult.message));
                            Debug.LogWarning("performing " + action.GetFields()["action"] + " failed with: " + statusResult.code + " - " + statusResult.message);
                        }
                        else
                        {
                            Monitoring.SetActionFailed(action.GetFields()["action"], new MonitoringMessage(statusResult.code, value));
                            Debug.LogWarning("performing " + action.GetFields()["action"] + " failed: " + value, prefabs.DebugCanvasController.instance);
                        }
                    }
                    else
                    {
                        Monitoring.SetActionSuccess(action.GetFields()["action"]);
                    }

                    #endregion
                });

            }
            catch (Exception e)
            {
                // Fires the end event when anything in the try block throws, so the start event
                // fired above still gets its counterpart.
                EndRequestEvent();
                ReportClientError("SendRequest", e, action);
            }
        }

        public void EndRequestEvent()
        {
            if (OnEndRequest != null)
                OnEndRequest();
        }

        /// <summary>
        /// Sends a flat report holding the error label, the exception message and stack trace, the
        /// action's fields as "key=value " pairs and, when given, the raw body.
        /// </summary>
        void ReportClientError<T>(string error, Exception e, RequestAction<T> action, string rawJson = "") where T : Result
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            StringBuilder parameterString = new StringBuilder();

            foreach (KeyValuePair<string, string> parameter in action.GetFields())
            {
                // Reporting the failure of a reportClientError action would send another report
                // through the same path, so those failures are dropped.
                if (parameter.Key == "action" && parameter.Value == "reportClientError")
                {
                    return;
                }

                parameterString.Append(parameter.Key).Append("=").Append(parameter.Value).Append(" ");
            }

            data.Add("error", error);
            data.Add("message", e.Message);
            data.Add("trace", e.StackTrace);
            data.Add("parameter", parameterString.ToString());

            // The default empty rawJson, as on the SendRequest path, adds no raw data entry.
            if (!string.IsNullOrEmpty(rawJson))
                data.Add("raw data", rawJson);

            new ReportClientError(data).Run();
        }

        #endregion

        /// <summary>
        /// Outside the Game scene the error controller shows the message directly; inside Game the
        /// message becomes a dialog attached to UiController.InitializedEvent.
        /// </summary>
        public void ShowNetworkNotReachable()
        {
            if (SceneManager.GetActiveScene().name != "Game")
            {
                errorController.ShowNetworkNotReachable();
            }
            else
            {
                // Without loaded localization, the dialog falls back to fixed English text.
                if (Models.i18n == null)
                {
                    UiController.InitializedEvent += delegate ()
                    {
                        Dialog.Show("Error", "Network is not reachable.");
                    };
                }
                else
                {
                    UiController.InitializedEvent += delegate ()
                    {
                        Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("errNetworkNotReachable"));
                    };
                }
            }
        }

        /// <summary>
        /// Mirrors ShowNetworkNotReachable: it hides the controller errors outside Game, or slides
        /// out the dialog through UiController.InitializedEvent inside Game.
        /// </summary>
        public void HideNetworkNotReachable()
        {
            if (SceneManager.GetActiveScene().name != "Game")
            {
                errorController.HideAllErrors();
            }
            else
            {
                UiController.InitializedEvent += delegate ()
                {
                    Dialog.GetInstance().SlideOut();
                };
            }
        }

        /// <summary>
        /// Has no effect inside the Game scene.
        /// </summary>
        public void ShowInternalJsonError()
        {
            if (SceneManager.GetActiveScene().name != "Game")
            {
                errorController.ShowInternalJson();
            }
        }

        public void ShowBlockedScreen()
        {
            UiController.overlay.ShowFullscreen("userBlocked");
        }

        public void ShowUpdateScreen()
        {
            UiController.overlay.ShowFullscreen("updateWarning");
        }
    }
}
