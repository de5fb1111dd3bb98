/*
 * Plays one shared animation that flies an amount label from a screen point to a resource's HUD
 * target. Start initializes the component, stores it in a static field and hides it. The static
 * Animate forwards to that instance, and Play resets position, scale and alpha, then starts the
 * clock. Update drives three timed phases from the elapsed time and hides the object once the fade
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using drataVio.core;

public class TransferWaresAni : MonoBehaviour {

	/// <summary>
	/// Phase times are seconds from start: pop 0 to 0.1, move 0.75 to 1.45, fade 1.05 to 1.55. Each
	/// END is START plus DURATION, and the fade overlaps the end of the move.
	/// </summary>
	private const float POPUP_START = 0.0f;
	private const float POPUP_DURATION = 0.1f;
	private const float POPUP_END = 0.1f;
	private const float MOVE_START = 0.75f;
	private const float MOVE_DURATION = 0.7f;
	private const float MOVE_END = 1.45f;
	private const float FADE_START = 1.05f;
	private const float FADE_DURATION = 0.5f;
	private const float FADE_END = 1.55f;

	public Text amount;
	public RectTransform moneyTarget;
	public RectTransform armsTarget;
	public RectTransform carTarget;
	public RectTransform cigTarget;
	public RectTransform techTarget;

	/// <summary>
	/// Scale grows from zero to full size during the pop, then shrinks to a quarter while the label
	/// moves.
	/// </summary>
	private static readonly Vector2 SCALE_POPUP = Vector2.zero;
	private static readonly Vector2 SCALE_MOVE = Vector2.one;
	private static readonly Vector2 SCALE_FADE = .25f * Vector2.one;
	private static TransferWaresAni _instance;

	private Dictionary<string, RectTransform> _targets;
	private CanvasGroup _canvasGroup;
	private bool _initialized;

	private Vector2 _origin;
	private Vector2 _target;
	private float _timeStart;
	private bool _running;

	// Use this for initialization
	void Start() {
		this.Init();
		this.gameObject.SetActive(false);
	}

	void Init() {
		// The guard makes Init idempotent, so _instance and the target map are set only once.
		if (_initialized)
			return;

		_instance = this;
		_targets = new Dictionary<string, RectTransform>() {
			{ "money", this.moneyTarget },
			{ "arms", this.armsTarget },
			{ "car", this.carTarget },
			{ "cig", this.cigTarget },
			{ "tech", this.techTarget }
		};
		_canvasGroup = this.GetComponent<CanvasGroup>();
		
		_initialized = true;
	}

	// Update is called once per frame
	void Update() {
		if (!_running)
			return;

		// Between phases the last written values hold; at 0.5 s, for example, the label sits at
		// the origin at full scale.
		float elapsed = Time.time - _timeStart;
		if (elapsed > POPUP_START && elapsed < POPUP_END) {
			this.amount.transform.localScale = Vector2.Lerp(SCALE_POPUP, SCALE_MOVE, elapsed / POPUP_DURATION);
		}
		if (elapsed > MOVE_START && elapsed < MOVE_END) {
			// At 1.1 s, t = (1.1 - 0.75) / 0.7 = 0.5, so the label is halfway to the target and
			// its scale is 0.625.
			this.amount.transform.localScale = Vector2.Lerp(SCALE_MOVE, SCALE_FADE, (elapsed - MOVE_START) / MOVE_DURATION);
			this.transform.position = Vector2.Lerp(_origin, _target, (elapsed - MOVE_START) / MOVE_DURATION);
		}
		if (elapsed > FADE_START && elapsed < FADE_END) {
			// At 1.3 s, alpha = 1 - (1.3 - 1.05) / 0.5 = 0.5.
			_canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, (elapsed - FADE_START) / FADE_DURATION);
		}

		if (elapsed >= FADE_END) {
			this.Stop();
		}
	}

	/// <summary>
	/// Works only after Start has run on an instance, because _instance is set only in Init.
	/// </summary>
	public static void Animate(string resource, int num, Vector2 origin) {
		_instance.Play(resource, num, origin);
	}


	private void Play(string resource, int num, Vector2 origin) {
		// A running animation is cut off and restarted from the new origin.
		if (_running) {
			Stop();
		}
		// prepare
		_origin = origin;
		// resource must be money, arms, car, cig or tech, or the dictionary lookup throws.
		_target = _targets[resource].position;
		this.amount.text = num.ShortNum(true);

		// start
		_timeStart = Time.time;
		transform.position = _origin;

		this.amount.transform.localScale = SCALE_POPUP;
		_canvasGroup.alpha = 1.0f;

		this.gameObject.SetActive(true);
		_running = true;
	}

	private void Stop() {
		this.gameObject.SetActive(false);
		_running = false;
	}
}
