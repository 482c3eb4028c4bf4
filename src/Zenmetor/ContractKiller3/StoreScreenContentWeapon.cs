/*
 * Fills the store's detail panel for a weapon and handles its actions. On activation it subscribes
 * to leaderboard and watchdog-expiry messages and loads the 3D model when the bundle content is
 * available. It also fills four stat plates chosen by weapon type and updates the name, craft
 * progress, power, tier, buttons and special-info block. UpdateButtons uses ownership,
 * craftability and ingredients to choose between redirect, lock, buy buttons, equip, upgrade and
 * craft. Buying, equipping and crafting go through Env.play and then refresh the panel, while
 * GetRedirectInfo picks the first source the player can be sent to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentWeapon : StoreScreenContent, MessageLeaderboardsUpdated.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// Set in OnActivate and cleared in OnDeactivate; methods that read it expect the panel to
		/// be active.
		/// </summary>
		private PlayerWeaponRef _weapon = null;
		/// <summary>
		/// Action chosen by GetRedirectInfo during UpdateButtons and run by OnRedirect; null when
		/// no redirect is shown.
		/// </summary>
		private Action _redirect;
		/// <summary>
		/// Created once in Awake under CraftProgressOffset and set up again on every craft-part
		/// update.
		/// </summary>
		private CraftProgressPlate _craftProgressPlate;
		
		#region Editor
		
		public LabelLocalization ItemName = null;
		public LabelLocalization PowerLabelLocalization = null;
		public LabelLocalization MaxPowerLabelLocalization = null;
		public UILabel PowerLabel = null;
		/// <summary>
		/// Power label colour for a weapon without upgrades; UpgradedPowerColor is used once it has
		/// upgrades.
		/// </summary>
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public GameObject TierPlate = null;
		public LabelLocalization TierLabel = null;
		
		/// <summary>
		/// Exactly four stat plates are expected; OnActivate asserts the count.
		/// </summary>
		public List<WeaponParameterPlate> Parameters = null;
		public GameObject EquipButton = null;
		public GameObject EquippedPlate = null;
		public GameObject UpgradeButton = null;

		public GameObject CraftButton = null;
		public GameObject RedirectButton = null;
		public LabelLocalization RedirectButtonLabel = null;
		public LabelLocalization OrLabel = null;
		public LabelLocalization InfoLabel = null;
		public GameObject LockedPlate = null;
		public LabelLocalization LockedLabel = null;
		
		public Transform TopButtonPosition = null;
		public Transform BottomButtonPosition = null;
		
		public GameObject SpecialInfoBlock = null;
		public LabelLocalization SpecialInfoLabel = null;
		public UIWidget SpecialInfoBack = null;
		public Transform SpecialInfoIconOffset = null;
		public Transform CraftProgressOffset = null;
		
		public BaseWeaponPlate WeaponPlateForTypeIcons = null;
		public ItemStarsPlate Stars = null;
		
		#endregion
		
		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			// Weapons flagged as coming soon are not handled by this content.
			return storeItem.item is PlayerWeaponRef && !storeItem.Get_coming_soon();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();
			// Only craft parts and buttons are updated on refresh; name, power, tier and the
			// special block are set on activation.
			UpdateCraftParts();
			UpdateButtons();
		}

		#region Activate/deactivate

		protected override void OnActivate()
		{
			base.OnActivate();
			
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);
			
			string itemId = avs.Get_item_id();
			// avs is the selected store item; IsForStoreItem has required its item to be a
			// PlayerWeaponRef.
			_weapon = avs.item as PlayerWeaponRef;
			
			if (IsBundleContentAvailable())
			{
				ModelRotator.Init(_weapon.prefab_store);
			}
			else
			{
				ModelRotator.Clear();
			}
			
			// An owned weapon uses the player's descriptor. An unowned one gets a new descriptor
			// built from the inventory's stored upgrades for this item id, so its stat plates
			// still show values.
			bool hasIt = Env.play.rules.gameState.Inventory.HasWeapon(_weapon.id);

			Reference reference = Env.play.reference;
			List<WeaponUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, Env.play.rules.gameState.Inventory.GetWeaponUpgrades(), itemId);
	
			PlayerWeaponDescriptor weapon = hasIt ? GetDescriptor() : new PlayerWeaponDescriptor(itemId, upgradesRef);
			
			Assertion.Check(Parameters.Count == 4);
			// The last slot depends on type: reload time for assault and sniper, overheat time for
			// heavy, max charges for energy. A type not listed leaves the plates unchanged.
			switch (_weapon.type)
			{
				case WeaponType.Assault:
				case WeaponType.Sniper:
				{
					Parameters[0].Init(weapon, WeaponParameter.id(WeaponParameter.Type.damage));
					Parameters[1].Init(weapon, WeaponParameter.id(WeaponParameter.Type.fire_rate));
					Parameters[2].Init(weapon, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(weapon, WeaponParameter.id(WeaponParameter.Type.reload_time));
					break;
				}
					
				case WeaponType.Heavy:
				{
					Parameters[0].Init(weapon, WeaponParameter.id(WeaponParameter.Type.damage));
					Parameters[1].Init(weapon, WeaponParameter.id(WeaponParameter.Type.fire_rate));
					Parameters[2].Init(weapon, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(weapon, WeaponParameter.id(WeaponParameter.Type.overheat_time));
					break;
				}
					
				case WeaponType.Energy:
				{
					Parameters[0].Init(weapon, WeaponParameter.id(WeaponParameter.Type.damage_per_charge));
					Parameters[1].Init(weapon, WeaponParameter.id(WeaponParameter.Type.charges_per_second));
					Parameters[2].Init(weapon, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(weapon, WeaponParameter.id(WeaponParameter.Type.max_charges));
					break;
				}
			}
			
			ModelRotator.gameObject.SetActive(true);
			
			ItemName.nonLocalizedText = Env.play.GetLocalizedName(avs);
			UpdateCraftParts();
			UpdatePower();
			UpdateTier();
			UpdateButtons();
			
			UpdateSpecialBlock();
		}
		
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			// Drops both message subscriptions made in OnActivate.
			GameMessenger.UnsubscribeFromAll(this);
			
			ModelRotator.Clear();
			_weapon = null;
		}
		
		#endregion
		
		#region Buttons
		
		protected override Transform GetBuyButtonPosition()
		{
			// The number of buy buttons already made picks the slot: with none yet the button goes
			// to TopButtonPosition, otherwise to BottomButtonPosition.
			return _buyButtons.Count == 0 ? TopButtonPosition : BottomButtonPosition;
		}

		protected override void OnBuy(CountableItem.Type currency, int price)
		{
			// Buy is handed to TryToBuy as the callback that carries out the purchase.
			Env.play.TryToBuy(avs, currency, price, true, Buy);
		}

		/// <summary>
		/// Records the purchase, equips the weapon when the rules allow, refreshes the panel and
		/// sends the item id and currency id to MessageItemBought listeners.
		/// </summary>
		protected void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			Env.play.BuyWeapon(storeItem, currency, price, withConversion);
		
			EquipIfPossible();
			
			Refresh();
			OnRefreshInvoked();
			PlayFlameEffect(null);
			
			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
		}

		#endregion
		
		protected override void Awake()
		{
			base.Awake();
			
			SpecialInfoBlock.GetComponent<UIAnimation.UIAnimation>().SetSkipFrame(3);
			_craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
		}

		private void UpdateCraftParts()
		{
			_craftProgressPlate.Init(avs);
		}

		private void UpdatePower()
		{
			if (_weapon != null)
			{
				int power = Env.play.GetShownPower(_weapon);
				// Upgraded weapons show their power in UpgradedPowerColor.
				PowerLabel.color = Env.play.IsWeaponUpgraded(_weapon.id) ? UpgradedPowerColor : PowerColor;
				PowerLabelLocalization.nonLocalizedText = power.ToString();
				int maxPower = Env.play.GetMaxWeaponPower(_weapon); 
				MaxPowerLabelLocalization.nonLocalizedText = maxPower.ToString();
				WeaponPlateForTypeIcons.Init(_weapon.type);
				Stars.SetCount(_weapon);
			}
		}
		
		private void UpdateTier()
		{
			// The tier plate is shown only for a tier above 0, but the label is formatted even
			// when the plate is hidden.
			float tier = _weapon != null ? Env.play.GetTier(_weapon.id) : 0;
			TierPlate.SetActive(tier > 0);
			TierLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TIER", tier);
		}

		private void UpdateSpecialBlock()
		{
			// The block is shown only for a weapon with a special text id that cannot be crafted.
			SpecialInfoBlock.SetActive(!string.IsNullOrEmpty(_weapon.lid_special) && !Env.play.rules.CanBeCrafted(avs));
			if (SpecialInfoBlock.activeSelf)
			{
				SpecialInfoLabel.nonLocalizedText = Localization.Strings.GetString(_weapon.lid_special);
				// An empty back colour gives full transparency, and an empty text colour falls
				// back to yellow.
				SpecialInfoBack.color = string.IsNullOrEmpty(_weapon.special_back_color) 
					? new Color(0, 0, 0, 0) 
						: NGUIText.ParseColor(_weapon.special_back_color);
				// Old icons are destroyed first so repeated calls do not stack them.
				SpecialInfoIconOffset.DestroyChilds();
				Color textColor = string.IsNullOrEmpty(_weapon.special_text_color) ? Color.yellow : NGUIText.ParseColor(_weapon.special_text_color);
				bool hasIcons = !string.IsNullOrEmpty(_weapon.icon_special);
				// The label starts at x -254 instead of -355 to leave room for the icon.
				SpecialInfoLabel.transform.SetLocalX(hasIcons ? -254 : -355);
				SpecialInfoLabel.gameObject.GetComponent<UILabel>().color = textColor;
				if (hasIcons)
				{
					Transform iconT  = Utils.LoadAndInstantiate(_weapon.icon_special).transform;
					iconT.parent = SpecialInfoIconOffset;
					iconT.Reset();
						
					// Tints every widget under the icon offset with the text colour.
					Array.ForEach(SpecialInfoIconOffset.gameObject.GetComponentsInChildren<UIWidget>(), w => w.color = textColor);
				}
			}
		}

		private void UpdateButtons()
		{
			string itemId = avs.Get_item_id();
			InventoryData inventory = Env.play.rules.gameState.Inventory;
			bool hasIt = inventory.HasItem(itemId);
			// An item counts as equipped only if it is also owned.
			bool equipped = inventory.IsItemEquipped(itemId) && hasIt;
			bool craftable = Env.play.rules.CanBeCrafted(avs);
			// enoughIngredients is always false for an item that cannot be crafted.
			bool enoughIngredients = craftable && Env.play.rules.IsEnoughIngredients(avs.craftRecipe);

			_redirect = null;
			bool showRedirect = false;
			// A redirect is considered only for an item that is neither owned nor craftable right
			// now. It is offered when the item is craftable (then it points to where a needed part
			// is found) or has redirect enabled.
			if (!hasIt && !enoughIngredients)
			{
				if (craftable || avs.Get_redirect_enabled())
				{
					string redirectText;
					showRedirect = GetRedirectInfo(avs, out redirectText, out _redirect);
					RedirectButtonLabel.nonLocalizedText = redirectText;
				}
			}
			
			RedirectButton.SetActive(showRedirect);
			// With no redirect, a craftable item shows whether all parts are gathered.
			if (!showRedirect && craftable)
			{
				InfoLabel.nonLocalizedText = enoughIngredients
					? Localization.Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW")
						: Localization.Strings.GetString("LID_CRAFT_PART_UNAVAILABLE");
			}
			else
			{
				InfoLabel.nonLocalizedText = string.Empty;
			}

			// show lock
			int lockLevel = Env.play.GetUnlockLevel(avs);
			// The level lock applies only when the item is not owned, has no redirect, is not
			// craftable and has an unlock level above _level. For example, unlock level 12 at
			// level 10 shows the lock and hides the buy buttons.
			bool locked = !hasIt && lockLevel > _level && !showRedirect && !craftable;
			LockedPlate.SetActive(locked);
			if (locked)
			{
				LockedLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_LOCK_LEVEL", lockLevel);
				HideBuyButtons();
			}
			else
			{
				// show buy button
				if (Env.play.rules.CanBeAdded(itemId) && !showRedirect && !craftable)
				{
					GenerateBuyButtons();
				}
				else
				{
					HideBuyButtons();
				}
			}	

			bool showEquipButton = hasIt && !equipped;
			EquipButton.SetActive(showEquipButton);
			// Enables the equip button again, since HideAllControls may have disabled it on an
			// earlier pass.
			SetButtonEnabled(EquipButton, true);
			
			EquippedPlate.SetActive(equipped);
			
			bool showUpgradeButton = hasIt && !TutorialProps.HideWeaponUpgrade;
			SetUpgradeButtonVisible(showUpgradeButton);
			
			CraftButton.SetActive(craftable);
			SetButtonEnabled(CraftButton, enoughIngredients);
			
			// The "or" label appears only between exactly two buy buttons.
			OrLabel.gameObject.SetActive(_buyButtons.Count == 2);
			
			// Without bundle content the controls are hidden or disabled last, overriding every
			// choice made above.
			if (!IsBundleContentAvailable())
			{
				HideAllControls();
			}
		}

		protected override void HideBuyButtons()
		{
			base.HideBuyButtons();
			// The "or" label is hidden together with the buy buttons it separates.
			OrLabel.gameObject.SetActive(false);
		}

		private void HideAllControls()
		{
			EquippedPlate.SetActive(false);
			LockedPlate.SetActive(false);
			SetUpgradeButtonVisible(false);			
			SetButtonEnabled(CraftButton, false);
			SetButtonEnabled(EquipButton, false);
			_buyButtons.ForEach(b => b.SetEnabled(false));
		}

		private void SetUpgradeButtonVisible(bool visible)
		{
			UpgradeButton.SetActive(visible);
		}

		private PlayerWeaponDescriptor GetDescriptor()
		{
			return Env.player.GetWeapon(avs.Get_item_id());
		}

        protected override void OnEquipPressed()
        {
			// Equip, then refresh the panel and notify through OnRefreshInvoked, the same order
			// used after a purchase.
			EquipIfPossible();
            Refresh();
			OnRefreshInvoked();
        }

		private void EquipIfPossible()
		{
			var itemId = avs.Get_item_id();
			
			// Equipping needs both the rules' permission and available bundle content.
			if (Env.play.rules.CanItemBeEquipped(itemId) && IsBundleContentAvailable())
			{
				Env.play.EquipItem(_weapon.id); 
			}
		}

		public void OnUpgrade()
		{
			if (_weapon != null)
			{
				PlayerWeaponDescriptor descriptor = GetDescriptor();
				// Opens the upgrades screen set up with the owned weapon's descriptor.
				Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(descriptor));
			}
			else
			{
				//UpgradeButton should not be visible then - fail here
				Assertion.Fail("Can't upgrade item {0}!", avs);
			}
		}
		
		protected override void OnCraftPressed()
		{
			// Does nothing unless the item has a recipe and all its ingredients are present at
			// press time.
			if (avs.craftRecipe != null && Env.play.rules.IsEnoughIngredients(avs.craftRecipe))
			{
				// The item and weapon type are captured before crafting because the flame callback
				// runs later, when _weapon may already be cleared by OnDeactivate.
				StoreItemRef item = avs;
				WeaponType weaponType = _weapon.type;
				
				Env.play.CraftItem(avs);
				// After the flame effect, reopens the store on the category for this weapon type
				// and selects the crafted item.
				PlayFlameEffect(() => ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
				{
					(s as StoreScreen).Init(Env.play.GetStoreCategoryForWeaponType(weaponType).id);
					(s as StoreScreen).SelectAfterUpdate(item.Get_item_id());
				}));
			}
		}

		public void OnRedirect()
		{
			_redirect.InvokeEvent();
		}

		public void OnLeaderboardsUpdated()
		{
			Refresh();
		}

		public void OnLocalWatchdogItemExpired(string itemId)
		{
			// Refreshes only when the expired watchdog entry is the chapter that locks this item.
			if (avs != null && string.Equals(avs.Get_locked_by_chapter(), itemId))
			{
				Refresh();
			}
		}

		/// <summary>
		/// Fills text and action for the first matching source in this order: chapter lock, VIP
		/// goals, mystery box, event reward, item pack, campaign flag. For a craftable item, the
		/// VIP, mystery box, event and pack checks use the store item holding a needed part instead
		/// of the item itself. Returns false with empty text when nothing matches.
		/// </summary>
		public static bool GetRedirectInfo(StoreItemRef item, out string text, out Action redirectAction)
		{
			redirectAction = null;
			text = string.Empty;
			
			StoreItemRef redirectItem = Env.play.rules.CanBeCrafted(item) ? Env.play.GetStoreItemWithNeededPart(item.craftRecipe) : item;

			if (Env.play.rules.IsStoreItemLockedByChapter(item, Env.serverTime.UtcNow)) 
			{
				ChapterRef chapter = Env.play.reference.Find<ChapterRef>(item.Get_locked_by_chapter());
				// Registers the chapter's unlock date with the local watchdog once, so its expiry
				// message can later refresh the panel.
				if (!Env.localWatchdog.Contains(item.Get_locked_by_chapter()))
				{
					if (chapter != null)
					{
						Env.localWatchdog.AddWatchdogItem(chapter.id, chapter.Get_unlock_date_utc());
					}
				}
				// The action is set even when the chapter is not found; RedirectToChapter then
				// returns without switching.
				redirectAction = () => RedirectToChapter(chapter);
				text = Localization.Strings.GetString("LID_GO_TO_EARLY_UNLOCK");
			}
			else if (Env.play.IsItemInCurrentVIPGoals(redirectItem)) 
			{
				redirectAction = RedirectToVIPEvent;
				text = Localization.Strings.GetString("LID_GO_TO_VIP_EVENT");
			} 
			else if (Env.play.GetMysteryBoxWithContent(redirectItem) != null)
			{
				redirectAction = () => RedirectToMysteryBox(redirectItem);
				text = Localization.Strings.GetString("LID_GO_TO_MYSTERY");
			} 
			else if (Env.play.GetCurrentEventWithReward(redirectItem) != null)
			{
				redirectAction = RedirectToPVPEvent;
				text = Localization.Strings.GetString("LID_GO_TO_EVENT");
			} 
			else if (Env.play.GetItemPackWithContent(redirectItem) != null)
			{
				redirectAction = () => RedirectToPacks(redirectItem);
				text = Localization.Strings.GetString("LID_GO_TO_SPECIAL");
			}
            else if (item.Get_redirect_to_campaign())
            {
                redirectAction = RedirectToCampaign;
                text = Localization.Strings.GetString("LID_GO_TO_CAMPAIGN");
            }
			
			return redirectAction != null;
		}
		
		private static void RedirectToVIPEvent()
		{
			ScreensManager.Instance.SwitchTo<VIPEventScreen>();
		}
		
		private static void RedirectToMysteryBox(StoreItemRef item)
		{
			// The box is looked up again when the action runs; if none holds the item any more,
			// nothing happens.
			MysteryBoxRef mbox = Env.play.GetMysteryBoxWithContent(item);
			if (mbox != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
				{
					(s as StoreScreen).Init(mbox.Get_category_id());
					(s as StoreScreen).Select(mbox.Get_item_id());
				});
			}
		}

		private static void RedirectToPVPEvent()
		{
			ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
		}

		private static void RedirectToPacks(StoreItemRef item)
		{
			// The pack is looked up again when the action runs; if none holds the item any more,
			// nothing happens.
			ItemPackRef pack = Env.play.GetItemPackWithContent(item);
			if (pack != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
				{
					(s as StoreScreen).Init(pack.Get_category_id());
					(s as StoreScreen).Select(pack.Get_item_id());
				});
			}
		}

        private static void RedirectToCampaign()
        {
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true);
        }

		private static void RedirectToChapter(ChapterRef chapter)
		{
			if (chapter == null)
			{
				return;
			}

			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(s =>
            {
				((PVECampaignScreen) s).Init(c =>
				{
					// The chapter is selected once the campaign screen has finished its own setup.
					c.ChapterSelectionPanel.Select(chapter);
				});
            });
		}
	}
}
