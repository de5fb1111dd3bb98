/*
 * Exposes the scene's UI controllers through static accessors and offers a one-time static
 * initialization event. Initialization is the first User change seen after Start: the handler
 * unsubscribes, sets _isInitialized, then invokes and clears all queued handlers. Handlers added
 * after that run at once inside the add accessor.
 */
namespace scene.ui {
	using UnityEngine;
	using UnityEngine.UI;
	using prefabs;
	using drataVio.models;
	
	public class UiController : MonoBehaviour {
		
		private static UiController instance;
		public HeadUpDisplayController _headUpDisplay;
		public OverlayController _overlay;
		public ContentController _content;
		
		public delegate void InitializedDelegate();
		private static InitializedDelegate _initialized;
		private static bool _isInitialized = false;
		
		public static event InitializedDelegate InitializedEvent {
			// After initialization the handler runs synchronously and is never stored, so removing
			// it later has no effect.
			add {
				if (_isInitialized) {
					value();
				}
				else {
					_initialized += value;
				}
			}
			remove {
				_initialized -= value;
			}
		}
		
		public static readonly Color HIGHLIGHTED_COLOR = new Color32(135, 135, 135, 255);
		public static readonly Color PRESSED_COLOR = new Color32(47, 46, 44, 255);
		
		/// <summary>
		/// UnityEngine.Object converts to false when unassigned or destroyed, so these return null
		/// rather than a dead reference.
		/// </summary>
		public static HeadUpDisplayController headUpDisplay { get { return instance ? instance._headUpDisplay : null; } }
		public static OverlayController overlay { get { return instance ? instance._overlay : null; } }
		public static ContentController content { get { return instance ? instance._content : null; } }
		
		void Awake() {
			UiController.instance = this;
		}
		
		void Start() {
			ChangeEventSource<User>.Changed += OnUserChanged;
		}
		
		void OnUserChanged(object sender, ChangedArgs<User> e) {
			ChangeEventSource<User>.Changed -= OnUserChanged;
			_isInitialized = true;
			
			if (_initialized != null)
			{
				_initialized();
				// Clearing the list keeps queued handlers from running twice.
				foreach (InitializedDelegate invoker in _initialized.GetInvocationList()) {
					_initialized -= invoker;
				}
			}
		}
		
		/// <summary>
		/// _isInitialized is static and is not reset here, so after this object is destroyed, new
		/// subscribers still run immediately.
		/// </summary>
		void OnDestroy() {
			ChangeEventSource<User>.Changed -= OnUserChanged;
			if (_initialized != null) {
				foreach (InitializedDelegate invoker in _initialized.GetInvocationList()) {
					_initialized -= invoker;
				}
			}
		}
	}
}
