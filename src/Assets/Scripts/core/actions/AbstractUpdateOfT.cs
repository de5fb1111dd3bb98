/*
 * Builds a named server request from string fields and headers, sends it through
 * App.instance.SendSocketRequest, and turns the reply into model updates and callbacks. Subclasses
 * pass an action name to the constructor and add fields. Callers then chain SetOnSuccess,
 * SetOnError or SetButton and call Run, which disables the bound buttons and records the send
 * time. Replies arrive in OnSuccess or OnError. These re-enable the buttons, estimate the server
 * clock offset, store the returned models before firing their change events and the server events,
 * and then run the subclass hook, the caller's delegate and the overlay feedback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using drataVio.core.caching;
using drataVio.models;
using scene.ui;
using prefabs;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public abstract class AbstractUpdate<T> : AbstractUpdate, SocketHttpCacheable, RequestAction<T> where T : Result {
		private readonly string _name;
		private readonly SerializationBinder _binder;
		/// <summary>
		/// Request fields keyed by name; besides being sent, they are the source of the query
		/// identifier built by GetIdentifier.
		/// </summary>
		private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		/// <summary>
		/// UTC time recorded by Run just before sending; OnResponse measures the round trip from
		/// it.
		/// </summary>
		private DateTime _clientOut;
		private OnSuccessDelegate _successDelegate;
		private OnErrorDelegate _errorDelegate;
		private Button _button;
		private UpgradeButton2 _upgradeButton2;
		private HttpMethod _httpMethod;
		private string _identifier;
		/// <summary>
		/// Static inside a generic class, so one handler is shared by every action with the same
		/// result type T.
		/// </summary>
		private static readonly AbstractErrorHandler<T> errorHandler = new LogErrorHandler<T>();
		
		protected AbstractUpdate(string name, HttpMethod httpMethod, Dictionary<string, Type> additionalMappings = null) {
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentException("name = " + name);
			}
			_httpMethod = httpMethod;
			SerializationBinder binder;

			// Without extra mappings every action shares DEFAULT_BINDER. With them, the default
			// mappings are written into the caller's own dictionary, replacing any entry with the
			// same key, and a new Binder wraps it.
			if (additionalMappings == null) {
				binder = AbstractUpdate.DEFAULT_BINDER;
			} else {
				foreach (KeyValuePair<string, Type> entry in AbstractUpdate.DEFAULT_MAPPINGS) {
					additionalMappings[entry.Key] = entry.Value;
				}
				binder = new Binder(additionalMappings);
			}

			_name = name;
			_binder = binder;

			// Every request carries its action name as the field "action"; because AddField uses
			// Dictionary.Add, a subclass adding "action" again throws ArgumentException.
			AddField("action", _name);
		}

		protected AbstractUpdate(string name) : this (name, HttpMethod.Post, null) {}

		#region SocketHttpCacheable implementation
		public SerializationBinder GetBinder() {
			return _binder;
		}

		public Dictionary<string, string> GetFields() {
			return _fields;
		}

		public Dictionary<string, string> GetHeaders() {
			return _headers;
		}

		public string GetIdentifier() {
			// The identifier is built once and cached, so fields added after the first call do not
			// change it.
			if (_identifier == null) {
				// POST requests, and requests with no fields, get an empty identifier that is not
				// cached, so each call checks again.
				if (_httpMethod == HttpMethod.Post || _fields.Count == 0) {
					return String.Empty;
				}

				var query = new StringBuilder();
				foreach (var entry in _fields) {
					query.Append(entry.Key).Append("=").Append(entry.Value).Append("&");
				}
				// Drops the trailing '&', in the dictionary's enumeration order. Fields
				// action=getBattleInfo and battleID=7 give "action=getBattleInfo&battleID=7".
				_identifier = query.ToString(0, query.Length - 1);
			}
			return _identifier;
		}

		public HttpMethod GetHttpMethod() {
			return _httpMethod;
		}
		#endregion
		
		#region RequestAction implementation
		/// <summary>
		/// Transport and parse failures only re-enable the buttons and log; no hook, delegate or
		/// feedback runs.
		/// </summary>
		public void OnHttpError(SocketConnection.HttpSocketResponse response) {
			this.EnableButton();
			errorHandler.OnHttpError(response);
		}
		public void OnJsonError(System.Exception exception) {
			this.EnableButton();
			errorHandler.OnJsonError(exception);
		}
		
		public void OnError(Response<T> response) {
			this.EnableButton();

			// An error reply goes through OnResponse only when it carries wares; only then are the
			// clock offset, models and server events updated.
			if(response.wares != null) {
				OnResponse(response);
			}

			errorHandler.OnError(response);
			OnError(response.result);

			if(_errorDelegate != null) {
				_errorDelegate(response.result);
			}

			if (UiController.overlay != null) {
				UiController.overlay.feedback.Show();
			}

		}
		
		public void OnSuccess(Response<T> response) {

			// A blocked or outdated client overrides everything else. On the LoadingScreen scene
			// the game is started first with the screen as its callback. The method then returns
			// without re-enabling buttons or running any hook or delegate.
			if(response.result.isBlocked) {
				if(SceneManager.GetActiveScene().name == "LoadingScreen") {
					App.instance.loadingScreenController.StartGame(() => App.instance.ShowBlockedScreen());
				} else {
					App.instance.ShowBlockedScreen();
				}
				return;
			}

			if(response.result.needsUpdate) {
				if(SceneManager.GetActiveScene().name == "LoadingScreen") {
					App.instance.loadingScreenController.StartGame(() => App.instance.ShowUpdateScreen());
				} else {
					App.instance.ShowUpdateScreen();
				}
				return;
			}

			// Models and server events are applied before the subclass hook and the delegate, so
			// both see the updated state.
			this.EnableButton();
			
			this.OnResponse(response);
			this.OnSuccess(response.result);
			
			if(_successDelegate != null) {
				_successDelegate(response.result);
			}

			if (UiController.overlay != null) {
				UiController.overlay.feedback.Show();
			}
		}
		#endregion

		/// <summary>
		/// First stores every model the reply carries, then fires the change events, so a listener
		/// for one model already sees all the others from the same reply.
		/// </summary>
		private static void UpdateModels(Response<T> response) {
			All modelAll = null;
			Constants modelCon = null;
			Localization modelI18n = null;
			User modelUser = null;
			Town modelTown = null;
			Map modelMap = null;
			Group modelGroup = null;
			Wares modelWares = null;

			if (response.all != null) {
				modelAll = ChangeEventSource<All>.SetData(response.all);
			}

			if (response.con != null) {
				modelCon = ChangeEventSource<Constants>.SetData(response.con);
			}

			if (response.i18n != null) {
				modelI18n = ChangeEventSource<Localization>.SetData(response.i18n);
			}

			if (response.user != null) {
				modelUser = ChangeEventSource<User>.SetData(response.user);
			}

			if (response.town != null) {
				modelTown = ChangeEventSource<Town>.SetData(response.town);
			}

			if (response.map != null) {
				modelMap = ChangeEventSource<Map>.SetData(response.map);
			}

			if (response.group != null) {
				modelGroup = ChangeEventSource<Group>.SetData(response.group);
			}

			if (response.wares != null) {
				modelWares = ChangeEventSource<Wares>.SetData(response.wares);
			}

			//Only fire if any data was included at all
			if (response.all != null) {
				// Each event gets the value SetData returned and the new data; localization fires
				// before constants, unlike the order they were stored in.
				ChangeEventSource<All>.MaybeFireChanged(modelAll, response.all);
			}

			if (response.i18n != null) {
				ChangeEventSource<Localization>.MaybeFireChanged(modelI18n, response.i18n);
			}

			if (response.con != null) {
				ChangeEventSource<Constants>.MaybeFireChanged(modelCon, response.con);
			}

			if (response.user != null) {
				ChangeEventSource<User>.MaybeFireChanged(modelUser, response.user);
			}

			if (response.town != null) {
				ChangeEventSource<Town>.MaybeFireChanged(modelTown, response.town);
			}

			if (response.map != null) {
				ChangeEventSource<Map>.MaybeFireChanged(modelMap, response.map);
			}

			if (response.group != null) {
				ChangeEventSource<Group>.MaybeFireChanged(modelGroup, response.group);
			}

			if (response.wares != null) {
				ChangeEventSource<Wares>.MaybeFireChanged(modelWares, response.wares);
			}
		}

		private void OnResponse(Response<T> response) {
			DateTime clientIn = DateTime.UtcNow;
			// Server stamps are seconds past EPOCH.
			DateTime serverIn = EPOCH.AddSeconds(response.result.serverIn);
			DateTime serverOut = EPOCH.AddSeconds(response.result.serverOut);
			// One-way latency is half the round trip minus the server's own time. Sent at 10.0 s,
			// received at 11.0 s, server in at 50.1 s and out at 50.3 s gives (1000 − 200) × 0.5 =
			// 400 ms.
			double latency = (clientIn-_clientOut - (serverOut-serverIn)).TotalMilliseconds * 0.5;
			// Offset of the server clock from the client clock: 50.3 s + 0.4 s − 11.0 s = 39.7 s.
			App.serverTimeDelta = serverOut.AddMilliseconds(latency) - clientIn;

			// first figure out what models are to be altered
			UpdateModels(response);

			// then trigger Change event
			if(response.events != null) {
				foreach(var serverEvent in response.events) {
					serverEvent.Fire();
				}
			}
		}
		
		protected virtual void OnError(T result) {

		}
		
		protected virtual void OnSuccess(T result) {

		}

		public void AddField(string fieldName, string value) {
			_fields.Add(fieldName, value);
		}

		public void AddField(string fieldName, int value) {
			// Ints go out as decimal strings, so 7 becomes "7".
			_fields.Add(fieldName, value+"");
		}

		public void AddField(string fieldName, bool value) {
			// Booleans go out as "1" or "0".
			_fields.Add(fieldName, (value) ? "1" : "0");
		}

		public void AddHeader(string headerName, string value) {
			_headers.Add(headerName, value);
		}

		public delegate void OnSuccessDelegate(T result);

		public AbstractUpdate<T> SetOnSuccess(OnSuccessDelegate successDelegate) {
			// Each delegate can be set only once; a second set, including one made through a Run
			// overload, throws InvalidOperationException.
			if(_successDelegate != null) {
				throw new InvalidOperationException("successDelegate already set");
			}
			_successDelegate = successDelegate;
			return this;
		}
		
		public delegate void OnErrorDelegate(T result);
		
		public AbstractUpdate<T> SetOnError(OnErrorDelegate errorDelegate) {
			if(_errorDelegate != null) {
				throw new InvalidOperationException("errorDelegate already set");
			}
			_errorDelegate = errorDelegate;
			return this;
		}

		public AbstractUpdate<T> SetButton(Button button) {
			_button = button;
			return this;
		}

		public AbstractUpdate<T> SetButton(UpgradeButton2 upgradeButton2) {
			_upgradeButton2 = upgradeButton2;
			return this;
		}


		/// <summary>
		/// Buttons are disabled and the send time is recorded before the request leaves, so the
		/// latency measurement starts at the send.
		/// </summary>
		public void Run() {
			DisableButton();
			_clientOut = DateTime.UtcNow;
			App.instance.SendSocketRequest(this);
		}

		public void Run(OnSuccessDelegate successDelegate) {
			SetOnSuccess(successDelegate).Run();
		}

		public void Run(OnSuccessDelegate successDelegate, OnErrorDelegate errorDelegate) {
			SetOnSuccess(successDelegate).SetOnError(errorDelegate).Run();
		}

		private void DisableButton() {
			if(_button != null) {
				_button.interactable = false;
			}

			if(_upgradeButton2 != null) {
				_upgradeButton2.interactable = false;
			}
		}
		
		/// <summary>
		/// Called from every error path, and from success unless the reply is blocked or needs an
		/// update.
		/// </summary>
		private void EnableButton() {
			if(_button != null) {
				_button.interactable = true;
			}

			if (_upgradeButton2 != null) {
				_upgradeButton2.interactable = true;
			}
		}
	}
}
