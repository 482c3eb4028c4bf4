/*
 * Drives the PvP lobby panel. Init fills in the nickname, victory points, search price and active
 * drone. OnFindMatch starts a matchmaking attempt as a chain of callbacks: an energy check, a
 * modal wait while the netflow queue is flushed, a throttle check, then TryToFindOpponent, which
 * calls FindOpponent on success or a failure delegate. FindOpponent either builds a response
 * locally from the current walled garden bot or asks the server. Both paths end in
 * OnOpponentFound, which opens the matchup screen or a not-found dialog.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.GUI;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
  public class PVPPanel : MonoBehaviour {
    public LabelLocalization Name;
    public LabelLocalization PlayerVictoryPointsValue;

    public GameObject SCIcon;
    public GameObject HCIcon;
    public GameObject TCIcon;
    public LabelLocalization Price;

    public GameObject WithPrice;
    public GameObject WithoutPrice;

    public GameObject NoDronesBlock;
    public GameObject HasDronesBlock;
    public LabelLocalization DroneName;
    public LabelLocalization PowerLabel;
    public ItemStarsPlate StarsPlate;
    public StoreItemIcon DronesIcon;

    CountableItem.Type _currency;
    int _price;
    /// <summary>
    /// Set when a search starts; while it is set, OnFindMatch returns at once. It is cleared by the
    /// throttle path, the failure delegate or FindOpponent.
    /// </summary>
    bool _lockFind;

    public void Init() {
      Name.nonLocalizedText = Utils.GetLimitedName(Env.play.rules.gameState.nickname);
      PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();

      _currency = Env.play.rules.GetPvpFindCurrency();
      _price = Env.play.rules.GetPvpFindPrice();

      // Only a price of exactly zero shows the free variant; any other value shows the currency
      // icon and amount.
      if (_price == 0) {
        InitWithoutPrice();
      } else {
        InitWithPrice();
      }

      SetupDroneInfo();
    }

    public void OnFindMatch() {
      if (_lockFind) {
        return;
      }

      Env.gameAnalytics.PROG__MATCH_MAKING(false);

      // Energy is checked before the lock is taken, so after the energy dialog the player can
      // press again.
      if (!Env.play.rules.CanConsumeEnergy(1)) {
        Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);

        EnergyDialog.Create();
        return;
      }

      _lockFind = true;

      DialogWait.ShowModal();
      // The attempt continues in OnMaintenanceUpdated once the queue flush calls back; the wait
      // dialog stays up until then.
      Env.netflow.FlushOperationsQueue(OnMaintenanceUpdated);
    }

    private void OnMaintenanceUpdated() {
      // Throttling blocks the search only outside the tutorial. It releases the lock and the wait
      // dialog before showing the message, so the panel accepts another attempt.
      if (!TutorialProps.InProgress && Env.pvpLockedByThrottle) {
        _lockFind = false;
        DialogWait.HideModal();
        StandardDialog.CreateOK(Strings.GetString("LID_PVP_THROTTLE_TITLE"), Strings.GetString("LID_PVP_THROTTLE_MESSAGE"));
        return;
      }

      // FindOpponent receives the currency, price and conversion flag from TryToFindOpponent. The
      // failure delegate is reported as lack of money and undoes the wait dialog and lock.
      Env.play.TryToFindOpponent(FindOpponent, delegate() {
                                                 DialogWait.HideModal();
                                                 Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
                                                 _lockFind = false;
                                               });
    }

    private void OnOpponentFound(Cmd_findOpponent.Response response) {
      DialogWait.HideModal();
      // A null opponentStats is the only case treated as no match found.
      if (response.opponentStats == null) {
        Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);

        ShowNotFoundDialog();
      } else {
        ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(delegate (BaseScreen s) {
                                                             (s as PVPMatchupScreen).Setup(response);
                                                           });
      }
      // Runs after either outcome and pairs with the DisableAutoResolver call made before the
      // server request.
      Env.netflow.EnableAutoResolver();
    }

    public void OnManageDrones() {
      ScreensManager.Instance.SwitchTo<StoreScreen>(delegate (BaseScreen s) {
                                                      (s as StoreScreen).InitAsDrones();
                                                    });
    }

    private void SetupDroneInfo() {
      InventoryDroneRef droneRef = Env.play.GetActiveDrone();

      // Exactly one of the two blocks is visible, chosen by whether an active drone exists.
      HasDronesBlock.SetActive(droneRef != null);
      NoDronesBlock.SetActive(droneRef == null);

      if (droneRef != null) {
        StoreItemRef droneItem = Env.play.GetStoreItemFor(droneRef);

        // Without a store item, the name and icon keep their previous content, but power and stars
        // are still set.
        if (droneItem != null) {
          DroneName.nonLocalizedText = Env.play.GetLocalizedName(droneItem);
          DronesIcon.Init(droneItem);
        }

        int power = Env.play.GetShownPower(droneRef);
        // The markup prefix is joined to the number before formatting; power 120 passes
        // "[5AFFA0]120" as the format argument.
        PowerLabel.nonLocalizedText = Strings.GetStringFormat("LID_POWER_DIGIT", "[5AFFA0]" + power);

        StarsPlate.SetCount(droneRef);
      }
    }

    private static bool FreeFind() {
      return TutorialProps.PVPIsFree;
    }

    private void InitWithoutPrice() {
      WithPrice.SetActive(false);
      WithoutPrice.SetActive(true);
    }

    private void InitWithPrice() {
      WithPrice.SetActive(true);
      WithoutPrice.SetActive(false);

      // Only the icon matching the cached currency is shown; a currency other than these three
      // shows none.
      SCIcon.gameObject.SetActive (_currency == CountableItem.Type.sc);
      HCIcon.gameObject.SetActive (_currency == CountableItem.Type.hc);
			TCIcon.gameObject.SetActive (_currency == CountableItem.Type.tc);

      // "n0" adds group separators and no decimals, so 12500 shows as "12,500" under an English
      // culture.
      Price.nonLocalizedText = _price.ToString("n0");
    }

    private void FindOpponent(CountableItem.Type currency, int price, bool withConversion) {
      // The lock is released as soon as a search path is taken, before any opponent result
      // arrives.
      _lockFind = false;

      PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();
      // With a walled garden bot, no server search is made. The response is built locally from the
      // bot, its duel data is stored, and its victory points are handed to analytics before the
      // normal result handling.
      if (bot != null) {

        Env.play.FindWGOpponent(currency, price, withConversion, delegate() {
          Cmd_findOpponent.Response response = new Cmd_findOpponent.Response();
          response.duelData = Env.play.rules.CreateWalledGardenDuelData(bot);
          response.opponentStats = Env.play.rules.CreateWalledGardenOpponent(bot);
          response.opponentStats.name = Env.play.GetPVPWalledGardenBotName(bot);

          Env.play.rules.StoreDuelData(response.duelData);

          Analytics.Calculator.SetOpponentVP(response.opponentStats.victoryPoints);

          OnOpponentFound(response);
        });

      } else {
        // Disabled only for the server request; OnOpponentFound enables it again.
        Env.netflow.DisableAutoResolver();

        Env.play.FindOpponent(null, currency, price, withConversion, OnOpponentFound);
      }
    }

    private void ShowNotFoundDialog() {
      StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"), Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"));
    }
  }
}
