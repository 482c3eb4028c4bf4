/*
 * Fills a scroll grid with reward plates for one event. Init stores the scroll view and grid and
 * fetches rewards for the event id and the player's current bracket. Each OnEnable destroys the
 * old plates and builds fresh ones. A reward with exactly one store item that resolves to a player
 * weapon gets a weapon plate; any other reward gets a generic rewards plate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3 {

public class RewardsPage : MonoBehaviour {
  private const string WEAPON_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventWeaponRewardPlate";
  private const string REWARDS_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardsPlate";

  public GameObject labelPlayerName;
  public LabelLocalization statusLabel;
  private List<PVPEventRewardRef> _rewards;
  private UIScrollView _scrollView;
  private UIGrid _uiGrid;
  private readonly List<GameObject> _plates = new List<GameObject>();

  private void Start() {
    _uiGrid.Reposition();
    _scrollView.ResetPosition();
  }

  private void OnEnable() {
    // Enabling before Init builds nothing.
    if (_rewards == null) {
      return;
    }
    foreach (GameObject plate in _plates) {
      if (plate != null) {
        // Destroy completes only at the end of the frame, so the plate is detached first to keep
        // it out of the grid's repositioning below.
        plate.transform.parent = null;
        Destroy(plate);
      }
    }
    _plates.Clear();
    foreach (PVPEventRewardRef reward in _rewards) {
      // Rewards with a positive score are skipped.
      if (reward.score > 0) {
        continue;
      }

      PlayerWeaponRef weapon = null;
      StoreItemRef weaponItem = null;

      if (reward.store_item_ids.Count == 1) {
        weaponItem = Env.play.reference.Get<StoreItemRef>(reward.store_item_ids[0]);
        EntityRef item = Env.play.reference.Get<EntityRef>(weaponItem.Get_item_id());
        // The cast yields null for a non-weapon entity, which sends the reward to the generic
        // plate.
        weapon = item as PlayerWeaponRef;
      }

      if (weapon != null) {
        CreateWeaponPlate(weapon, weaponItem, reward.place_from, reward.place_to);
      } else {
        CreateRewardsPlate(reward);
      }

      // The grid is laid out again after each plate, and the scroll view is reset once all plates
      // are built.
      _uiGrid.Reposition();
    }
    _scrollView.ResetPosition();
  }

  public void Init(string id, UIScrollView scrollView, UIGrid uiGrid) {
    _scrollView = scrollView;
    _uiGrid = uiGrid;

    statusLabel.gameObject.SetActive(false);
    labelPlayerName.SetActive(true);

    _rewards = Env.play.rules.GetRewardsForEvent(id, Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId);
  }

  private void CreateWeaponPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo) {
    GameObject obj = Utils.LoadAndInstantiate(WEAPON_PLATE_RESOURCE_PATH);
    _plates.Add(obj);
    Utils.PlaceUnderAndApplyLayer(obj, _uiGrid.transform);

    PVPEventWeaponRewardPlate weaponplate = obj.GetComponent<PVPEventWeaponRewardPlate>();
    weaponplate.Init(weapon, storeItem, placeFrom, placeTo, _scrollView);
  }

  private void CreateRewardsPlate(PVPEventRewardRef reward) {
    GameObject obj = Utils.LoadAndInstantiate(REWARDS_PLATE_RESOURCE_PATH);
    _plates.Add(obj);
    Utils.PlaceUnderAndApplyLayer(obj, _uiGrid.transform);

    PVPEventRewardsPlate rewardsPlate = obj.GetComponent<PVPEventRewardsPlate>();
    rewardsPlate.Init(reward.store_item_ids, reward.place_from, reward.place_to, _scrollView);
  }
}

} // namespace Zenmetor.ContractKiller3
