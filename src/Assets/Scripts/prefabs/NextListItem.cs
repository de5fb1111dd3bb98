/*
 * Shows one entry of the town's build and training queue with its kind, amount, countdown and a
 * button to finish it for coins. SetData fills the texts, writes the countdown once at once, then
 * registers a per-second timer callback until the entry's end time. The timer is removed both on
 * disable and before the row is reused for another entry, so a row keeps at most one timer.
 * Complete either opens the coin shop or runs the finish action bound to the button.
 */
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene;
using scene.ui;
using UnityEngine.UI;
using UnityEngine;

namespace prefabs {
  public class NextListItem : MonoBehaviour {

    public Image _icon;
    public Sprite[] _nextListIcons;
    public Text _textClass;
    public Text _textType;
    public Text _textValue;
    public Text _textCountdown;
    public Button _buttonComplete;
    public Text _textComplete;

    Town.NextEntry _next;
    private TimerController.Timer _timer;

    private void OnDisable() {
      if (_timer != null) {
        TimerController.DeregisterTimer(_timer);
        _timer = null;
      }
    }

    public void SetData(Town.NextEntry next) {
      _next = next;

      if (_timer != null) {
        TimerController.DeregisterTimer(_timer);
        _timer = null;
      }

      // The icon is picked when resources are loaded, using the entry stored in the field.
      ResourceHolder.LoadResourceEvent += resources => {
        _icon.sprite = _nextListIcons[GetSpriteIndex(_next)];
      };

      _textClass.text = Models.i18n.Get("nextListClass_" + _next.clazz);
      switch (next.clazz) {
        case "building":
          _textType.text = Models.i18n.Get("building." + _next.type + ".name");
          _textValue.text = Models.i18n.Get("nextListValue_" + _next.clazz,
            "value", next.num.ToString());
          break;

        case "unitBattle":
        case "unitDefense":
          _textType.text = Models.i18n.Get("units");
          _textValue.text = Models.i18n.Get("nextListValue_" + _next.clazz,
            "value", (next.num - next.completed).ToString());
          break;

        default:
          _textType.text = string.Empty;
          _textValue.text = string.Empty;
          break;
      }

      double secondsInitial = (_next.dtEnd - App.ServerNow).TotalSeconds;
      // Calling the tick handler before registering fills the countdown and price without waiting
      // for the first tick.
      OnSecondTick(secondsInitial);
      _timer = TimerController.RegisterTimer(_next.dtEnd, OnSecondTick);
    }

    private void OnSecondTick(double totalSecondsTillEnd) {
      // The completion price is read again on every tick, and labels are written only when their
      // text changed.
      var textComplete = Models.i18n.Get("nextListComplete", "price", _next.GetCompletionCoins());
      if (textComplete != _textComplete.text) {
        _textComplete.text = textComplete;
      }

      var textCountdown = Utilities.FormatTime(totalSecondsTillEnd);
      if (textCountdown != _textCountdown.text) {
        _textCountdown.text = textCountdown;
      }
    }

    public void Complete() {
      if (Models.user.coin < _next.GetCompletionCoins()) {
        UiController.overlay.ShowCoinShop();
        return;
      }

      // The finish request is sent only while the entry is still in the town's queue.
      if (Models.town.next.ContainsKey(_next.nextID)) {
        new FinishNext(_next.nextID)
          .SetButton(_buttonComplete)
          .Run();
      }
    }

    public int GetSpriteIndex(Town.NextEntry next) {
      // building = 0, unit = 1
      return next.clazz == "building" ? 0 : 1;
    }

  }
}
