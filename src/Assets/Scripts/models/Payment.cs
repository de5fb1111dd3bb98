/*
 * Keeps the current payment offer and refreshes it from a server endpoint whose base comes from
 * the PAYMENT_URL environment variable. Init creates the singleton once, and Refresh starts
 * RefreshPayment. RefreshPayment first waits in a coroutine until the network is reachable, then
 * posts userID and gameID with BestHTTP. A timeout waits for the network again, a failed response
 * only reschedules, and a success replaces the offer, reschedules and fires a change event.
 * RegisterTimer keeps a single pending refresh at a time.
 */
using System;
using System.Collections;

using Newtonsoft.Json;
using UnityEngine;

using drataVio.core;
using drataVio.models;

namespace drataVio.models {

public sealed class Payment : ChangeEventSource<Payment> {

  private static readonly string BASE_URL = Environment.GetEnvironmentVariable("PAYMENT_URL") ?? "https://pay.payments.example/";

  private static readonly Uri      ENDPOINT              = new Uri(BASE_URL + "api/unity.php");
  private static readonly TimeSpan AUTO_REFRESH_MINUTES  = TimeSpan.FromMinutes(5);
  private static readonly TimeSpan REQUEST_TIMEOUT       = TimeSpan.FromSeconds(30);
  private static readonly TimeSpan CONNECT_TIMEOUT       = TimeSpan.FromSeconds(10);

  private TimerController.Timer _timer;
  private Coroutine             _waitingRequestCoroutine;

  public Offer offer = new Offer();

  public Payment() {}

  public class Offer {
    public int      percent = 0;
    public string   type    = String.Empty;
    public DateTime dtEnd   = DateTime.MinValue;

    /// <summary>
    /// A percent of 0 marks "no offer", which is also the default for a new Payment.
    /// </summary>
    public bool IsEmpty()
    {
      return percent == 0;
    }
  }

  public static void Init() {
    if (Payment.instance != null)
    {
      // A second call throws, so Init must run exactly once before Refresh or HasActiveOffer.
      throw new InvalidOperationException("Payment has already been initialized!");
    }

    Payment.instance            = new Payment();
    Payment.instance.version    = 1;
  }

  public static void Refresh()
  {
    Payment.instance.RefreshPayment();
  }

  /// <summary>
  /// Deregisters any earlier timer first so that refreshes never stack up.
  /// </summary>
  public void RegisterTimer()
  {
    if (this._timer != null)
    {
      TimerController.DeregisterTimer(this._timer);
      this._timer = null;
    }

    var dueTime = App.ServerNow + AUTO_REFRESH_MINUTES;
    // Pulls the refresh forward to shortly after an offer expires. At 12:00 with an offer ending
    // at 12:02, the refresh runs at 12:02:03 instead of 12:05.
    if (Payment.instance.HasActiveOffer() && Payment.instance.offer.dtEnd < dueTime)
    {
      dueTime = Payment.instance.offer.dtEnd + TimeSpan.FromSeconds(3);
    }

    this._timer = TimerController.RegisterTimer(dueTime, this.RefreshPayment);
  }

  private IEnumerator WaitForNetwork()
  {
    // Polls once per frame until reachability changes, then retries.
    while (Application.internetReachability == NetworkReachability.NotReachable)
    {
      yield return null;
    }

    this.RefreshPayment();
  }

  private void RefreshPayment()
  {
    if (this._waitingRequestCoroutine != null)
    {
      // Stops an earlier network wait so that only one waiting coroutine exists.
      App.instance.StopCoroutine(this._waitingRequestCoroutine);
    }

    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      this._waitingRequestCoroutine = App.instance.StartCoroutine(WaitForNetwork());

      return;
    }

    var req = new BestHTTP.HTTPRequest(ENDPOINT, BestHTTP.HTTPMethods.Post, (rq, raw) => {
      // Timeouts take the network-wait path instead of the timer, so the retry happens as soon as
      // connectivity is reported.
      if (rq.State == BestHTTP.HTTPRequestStates.ConnectionTimedOut || rq.State == BestHTTP.HTTPRequestStates.TimedOut)
      {
        this._waitingRequestCoroutine = App.instance.StartCoroutine(WaitForNetwork());

        return;
      }

      if (raw == null || !raw.IsSuccess)
      {
        this.RegisterTimer();

        return;
      }

      // MissingMemberHandling.Error makes any JSON member without a matching Offer field throw
      // instead of being ignored.
      this.offer = JsonConvert.DeserializeObject<Offer>(raw.DataAsText,
        new JsonSerializerSettings {
          NullValueHandling     = NullValueHandling.Include,
          MissingMemberHandling = MissingMemberHandling.Error,
          TypeNameHandling      = TypeNameHandling.None
        }
      );

      this.RegisterTimer();
      Payment.MaybeFireChanged(null, this, null);
    });

    var form = new BestHTTP.Forms.HTTPUrlEncodedForm();
    form.AddField("userID", Models.user.userID.ToString());
    form.AddField("gameID", Models.con.game.gameID.ToString());

    req.ConnectTimeout = CONNECT_TIMEOUT;
    req.Timeout = REQUEST_TIMEOUT;
    req.SetForm(form);
    req.Send();
  }

  public bool HasActiveOffer()
  {
    return !this.offer.IsEmpty();
  }
}
}
