/*
 * Shows the buy buttons for one store item and slides them on or off screen. UpdateItem destroys
 * and rebuilds the buttons from the item's sc, hc and tc prices. When the watchdog holds an entry
 * for the item, it drops the sc and tc buttons, swaps the hc price for one converted from the
 * remaining watchdog time, and shows a countdown. Update counts that time down, rebuilds when the
 * converted price changes, and hides the panel at zero. Each button reports its currency and
 * cached price to the receiver given to Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.GUI;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3 {
public class PanelBuyButtons : MonoBehaviour {
  /// <summary>
  /// The default places the hidden panel 300 units below its resting position.
  /// </summary>
  public Vector3 OffscreenOffset = new Vector3(0f, -300f, 0f);
  
  [HideInInspector]
  public Vector3 ShiftPos = Vector3.zero;

  public Transform ButtonOffsetTop;
  public Transform ButtonOffsetBot;
  public UITimerLabel TimerLabel;

  int _priceSC;
  int _priceHC;
  int _priceTC;
  ButtonBuy.IReceiver _receiver;
  UIAnimationAlphaPanel _animationAlpha;
  UIAnimationMoveAbsolute _animationMove;
  List<StoreBuyButton> _buttons = new List<StoreBuyButton>();
  StoreItemRef _itemRef;
  float _timerToEnd;
  int _lastCheck;

  public Vector3 OriginalPosition {
    get;
    private set;
  }

  /// <summary>
  /// With OriginalPosition (0,100,0), the default offset and a zero ShiftPos, this gives
  /// (0,-200,0).
  /// </summary>
  Vector3 _offScreenPos {
    get {
      return OriginalPosition + OffscreenOffset + ShiftPos;
    }
  }

  public void Init(ButtonBuy.IReceiver receiver) {
    _receiver = receiver;
    CustomAndroidUtils.Instance.PanelBuyButtonFix();
  }

  public void UpdateItem(StoreItemRef itemRef) {
    _itemRef = itemRef;
    // Hidden by default; it is shown again only when a watchdog entry exists.
    TimerLabel.gameObject.SetActive(false);

    // Old buttons are destroyed first, so repeated calls replace the buttons rather than add to
    // them.
    foreach (StoreBuyButton button in _buttons) {
      Destroy(button.gameObject);
    }
    _buttons.Clear();

    if (itemRef != null) {
      _priceSC = Env.play.rules.GetPrice(itemRef, CountableItem.Type.sc);
      _priceHC = Env.play.rules.GetPrice(itemRef, CountableItem.Type.hc);
      _priceTC = Env.play.rules.GetPrice(itemRef, CountableItem.Type.tc);

      bool hasSC = _priceSC > 0;
      bool hasHC = _priceHC > 0;
      bool hasTC = _priceTC > 0;

      WatchdogItem watchdogState = Env.watchdog.GetItem(itemRef.id);

      // A watchdog entry suppresses both sc and tc buttons, leaving hc as the only possible
      // option.
      if (hasSC && watchdogState == null) {
        _buttons.Add(StoreBuyButton.CreateButton(ButtonOffsetTop, CountableItem.Type.sc, _priceSC, 0, OnSCButtonPressed));
      }
      if (hasTC && watchdogState == null) {
        // The tc button takes the top slot when no sc button was made, otherwise the bottom slot.
        _buttons.Add(StoreBuyButton.CreateButton((_buttons.Count == 0 ? ButtonOffsetTop : ButtonOffsetBot), CountableItem.Type.tc, _priceTC, 0, OnTCButtonPressed));
      }

      // Reset on every call, so Update stops counting once the item has no watchdog entry.
      _timerToEnd = 0;
      _lastCheck = 0;

      if (hasHC || watchdogState != null) {
        // The hc button goes on top only when it is alone and there is no watchdog entry; a
        // watchdog entry always puts it at the bottom.
        Transform hcTransform = (_buttons.Count == 0 && watchdogState == null) ? ButtonOffsetTop : ButtonOffsetBot;

        if (watchdogState != null) {
          TimerLabel.gameObject.SetActive(true);

          _timerToEnd = Env.watchdog.GetSecondsToEndWatchdog(watchdogState.Id);
          // Records the whole second the converted price was computed for; Update compares against
          // it.
          _lastCheck = (int)_timerToEnd;
          // Hour format is used only above 3600 seconds; 4000 s uses it, 3600 s does not.
          TimerLabel.Hours = _timerToEnd > 3600.0f;

          // watchdog -> buy with HC convert from remaining time
          _priceHC = Env.play.rules.GetConvertedHCPrice(CountableItem.Type.time, (int)_timerToEnd);

          TimerLabel.UpdateTimer((int)_timerToEnd);
        }

        // A price of zero or less, including a converted price, produces no hc button.
        if (_priceHC > 0) {
          StoreBuyButton hc = StoreBuyButton.CreateButton(hcTransform, CountableItem.Type.hc, _priceHC, 0, OnHCButtonPressed);
          // The info line appears only for items with a positive timer, and its text depends on
          // whether hc is the only button.
          hc.InfoLabel.gameObject.SetActive(_itemRef.Get_timer() > 0);
          hc.InfoLabel.nonLocalizedText = Localization.Strings.GetString( _buttons.Count == 0 ? "LID_INSTANT_UPGRADE_2" : "LID_INSTANT_UPGRADE_1");

          _buttons.Add(hc);
        }
      }

      foreach (StoreBuyButton storeBuyButton in _buttons) {
        UIButtonSound buttonSound = storeBuyButton.GetComponent<UIButtonSound>();

        if (buttonSound != null) {
          buttonSound.type = UIButtonSound.ButtonSound.Upgrade;
        }
      }
    }
  }

  public void Show() {
    gameObject.SetActive(true);

    if (_animationMove != null) {
      // Without a move component, Show only fades the panel in over 0.2 s; with one, it also
      // slides to the resting position in 0.33 s.
      _animationMove.Setup(transform.localPosition, OriginalPosition + ShiftPos, 0.0f, 0.33f, EasingType.CircularOut).ForcePlay(null);
    }

    _animationAlpha.Setup(_animationAlpha.panel.alpha, 1f, 0f, 0.2f).ForcePlay();
  }

  public void Hide() {
    if (_animationMove != null) {
      // The object is deactivated only after the slide finishes. Without a move component it stays
      // active and is only faded out.
      _animationMove.Setup(transform.localPosition, _offScreenPos, 0.0f, 0.5f, EasingType.CircularOut).ForcePlay(delegate {
        gameObject.SetActive(false);
      });
    }

    _animationAlpha.Setup(_animationAlpha.panel.alpha, 0f, 0f, 0.2f).ForcePlay();
  }

  public void HideInstant() {
    transform.localPosition = _offScreenPos;
    gameObject.SetActive(false);
  }

  private void OnSCButtonPressed() {
    _receiver.OnBuyButtonPressed(CountableItem.Type.sc, _priceSC);
  }

  private void OnHCButtonPressed() {
    _receiver.OnBuyButtonPressed(CountableItem.Type.hc, _priceHC);
  }

  private void OnTCButtonPressed() {
    _receiver.OnBuyButtonPressed(CountableItem.Type.tc, _priceTC);
  }

  private void Awake() {
    // Captured before HideInstant moves the panel, so every later show and hide position is based
    // on the scene placement.
    OriginalPosition = transform.localPosition;

    _animationAlpha = gameObject.AddComponent<UIAnimationAlphaPanel>();
    _animationMove = gameObject.GetComponent<UIAnimationMoveAbsolute>();

    // Panels with a move component start hidden offscreen until Show is called.
    if (_animationMove != null) {
      HideInstant();
    }
  }

  private void Update() {
    // Example: with 10.4 s left and a real-time delta of 0.5, the timer becomes 9.9, the whole
    // second drops from 10 to 9, and the price for 9 s is checked. If the price is unchanged,
    // _lastCheck stays at 10 and the check repeats each frame.
    if (_timerToEnd > 0 && _itemRef != null) {
      _timerToEnd -= Env.realTime.Delta;
      TimerLabel.UpdateTimer((int) _timerToEnd);

      if (_lastCheck != (int)_timerToEnd) {
        if (_priceHC != Env.play.rules.GetConvertedHCPrice(CountableItem.Type.time, (int) _timerToEnd)) {
          _lastCheck = (int) _timerToEnd;
          UpdateItem(_itemRef);
        }
      }

      // When the timer runs out, the panel hides itself; the buttons are left as they are.
      if (_timerToEnd <= 0) {
        Hide();
      }
    }
  }
}
} // namespace Zenmetor.ContractKiller3
