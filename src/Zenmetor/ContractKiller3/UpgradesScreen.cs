/*
 * Shows and runs the upgrade tree for the one upgradable item supplied through Init. Init loads
 * the item icon, fills the header labels, works out which levels are locked, builds the parameter
 * rows and then the node plates for the item's current upgrade tier, and finally autoselects an
 * available plate. A purchase runs from OnBuyButtonPressed through Env.play.TryToBuy into Buy,
 * which lets the provider buy and then refreshes plates, selection, lock line and info panels. An
 * expired watchdog item triggers the same refresh. A tier change in either path starts
 * TierChangeReorganization to rebuild the tree, and OnDeactivate unsubscribes and clears
 * everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	using UIAnimation = Zenmetor.UIAnimation.UIAnimation;
	public class UpgradesScreen : TreeNodesScreen, ButtonBuy.IReceiver, Message.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// Layout constants: a level's X is XOffset + XStep * level, so level 2 sits at 149 + 512 =
		/// 661.
		/// </summary>
		public float XOffset = 149f;
		public float XPadding = -15f;
		public float XStep = 256f;
		public float YOffset = -66f;

		
		public LabelLocalization Name;
		public LabelLocalization CategoryLabel;
		public LabelLocalization TierLabel;
		public ItemStarsPlate Stars;

		public Transform IconParent;
		
		public LabelLocalization PowerLabel;
		public LabelLocalization PowerTitleLabel;
		public Color PowerColor;
		public Color UpgradedPowerColor;

		public LabelLocalization UpgradeTitleLabel;
		public Transform LockLine;
		public UpgradeParameterPlate[] Parameters;

		public UpgradeInfoPlate UpgradeInfoPlate;
		public BaseTierUpgradePlate BaseTierUpgradePlate;

		/// <summary>
		/// One-shot hook: when set, the next buy press invokes it instead of buying and then clears
		/// it.
		/// </summary>
		public System.Action BuyButtonOverrideHandler;

		/// <summary>
		/// Filled in Awake with the lock line's animations whose id is "change".
		/// </summary>
		private UIAnimationList _lockLineAnimations = new UIAnimationList(8);
		
		/// <summary>
		/// 0 means no level is locked; otherwise it is the requirement index + 1 of the first
		/// upgrade count the player has not reached.
		/// </summary>
		private int _firstLockedLevel;
		/// <summary>
		/// Highest upgrade level in the current tier, hidden upgrades included;
		/// UpdateParametersLock uses it to decide whether the lock line is visible.
		/// </summary>
		private int _maxLevel;
		private UpgradesIcon _icon;
		private GameObject _loadingIndicator;
		/// <summary>
		/// Lets a repeated click on the same plate be ignored; reset when the selection becomes
		/// null.
		/// </summary>
		private TreeNodePlate _lastClickedPlate;
		
		public IUpgradableParameterInfoProvider infoProvider
		{
			get; private set;
		}

		public string GetUpgradeableItemId()
		{
			return infoProvider.Id;
		}

		public TreeNodePlate GetPlateForUpgradeId(string upgradeId)
		{
			// Returns null when no plate exists for the id, for example when the upgrade belongs
			// to another tier.
			return _plates.Find(plate => plate.Ref.id == upgradeId);
		}

		public List<TreeNodePlate> GetPlatesForParameter(string parameterId)
		{
			return _plates.FindAll(plate => (plate.Ref as UpgradeRef).parameter_id == parameterId);
		}
		
		/// <summary>
		/// Order matters: UpdateLockPlate and InitParameters set _firstLockedLevel and _maxLevel,
		/// which UpdateParametersLock reads after Populate. InitParameters runs before Populate
		/// because plate Y positions come from GetParameterY, which reads the parameter plates.
		/// </summary>
		public void Init(IUpgradableParameterInfoProvider provider) 
		{
			Analytics.Calculator.SetWUS_USGUID();

			infoProvider = provider;
			
			InitItemIcon();

			PowerTitleLabel.nonLocalizedText = infoProvider.GetPowerName();
			UpgradeTitleLabel.nonLocalizedText = infoProvider.GetUpgradeScreenName();

			UpdateTopPlate();
			UpgradeInfoPlate.Init(this);
			UpdateLockPlate();
			InitParameters();
			
			Populate();
			ScrollView.ResetPosition();
			UpdateParametersLock();
			PlayPlatesAppearAnimations(null);

			AutoselectNextItem();
			
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
		}
		
		protected void ProceedBuy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
		{
			infoProvider.Buy(item, currency, price, withConversion, finishBuyProcedure);
		}
		
		public void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{
			// The tier is captured before buying so the callback can detect that the purchase
			// moved the item to a new tier.
			int tierBefore = infoProvider.UpgradeTier;
			
			ProceedBuy(item, currency, price, withConversion, () =>
			{				
				// UpdateLockPlate must run before UpdateParametersLock, which reads the recomputed
				// _firstLockedLevel; re-setting the current selection refreshes the info panels
				// with the plate's new state.
				UpdateLockPlate();
				UpdatePlates();
				SetSelection(GetSelection());
				UpdateParametersLock();
				BaseTierUpgradePlate.Refresh();
				UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
				GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));

				int tierAfter = infoProvider.UpgradeTier;
				if (tierAfter != tierBefore)
				{
					StartCoroutine(TierChangeReorganization());
				}

				Env.supplyCollector.UpdateBaseDescriptor();

				TreeNodePlate sel = GetSelection();
				// This overload is started directly, so the TutorialProps check in the
				// parameterless AutoselectNextItem does not apply here; the 1 second delay lets
				// the buy feedback play first.
				if (sel == null || sel.State == TreeNodePlateState.EARNED)
				{
					StartCoroutine(AutoselectNextItem(1f));
				}
			});
		}

		public void ResetSelection()
		{
			SetSelection(null);
		}

		/// <summary>
		/// Shrinks every plate away, waits, rebuilds the tree for the new tier, grows the new
		/// plates in, waits again, then autoselects. When the quality level disables UI animations,
		/// the hide phase is skipped, and no appear animations are added, so both waits end at
		/// once.
		/// </summary>
		private IEnumerator TierChangeReorganization()
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			UIAnimationList anims = new UIAnimationList(64);

			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				float delay = 0f;
				foreach (TreeNodePlate plate in _plates)
				{
					UIAnimation hideAnim = NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(plate.gameObject)
						.Setup(1f, 0.001f, delay, 0.3f, Interpolators.EasingType.CircularOut)
						.ForcePlay();
					hideAnim.destroyOnFinish = true;
					anims.Add(hideAnim);
					// Staggers the hide animations by 0.01 s per plate; they destroy themselves
					// when finished.
					delay += 0.01f;
				}
				
				while (anims.IsPlaying())
				{
					yield return wait;
				}	
			}

			// The same list is reused to collect the appear animations so the second wait can
			// track them.
			anims.Clear();
			
			Populate();
			ScrollView.ResetPosition();
			InitItemIcon();
			UpdateTopPlate();

			PlayPlatesAppearAnimations(anims);

			while (anims.IsPlaying())
			{
				yield return wait;
			}
			
			AutoselectNextItem();
		}

		/// <summary>
		/// Maps the expired store item to its upgrade and refreshes the screen the way Buy does,
		/// without sound, bought message or autoselect. Items that resolve to no store item or no
		/// upgrade are ignored.
		/// </summary>
		public void OnWatchdogItemExpired(string itemId)
		{
			StoreItemRef storeItem = Env.play.reference.Find<StoreItemRef>(itemId);
			
			if (storeItem != null)
			{
				UpgradeRef upg = Env.play.reference.Find<UpgradeRef>(storeItem.Get_item_id());
				
				if (upg != null)
				{
					int tierBefore = infoProvider.UpgradeTier;

					// For a base upgrade shown for a BaseDescriptor, the upgrade is added to the
					// descriptor before the refresh reads its state.
					if (upg is BaseUpgradeRef && infoProvider is BaseDescriptor)
					{
						(infoProvider as BaseDescriptor).AddUpgrade(upg as BaseUpgradeRef);
					}

					UpdateLockPlate();
					UpdatePlates();
					SetSelection(GetSelection());
					UpdateParametersLock();
					BaseTierUpgradePlate.Refresh();

					if (infoProvider.UpgradeTier != tierBefore)
					{
						StartCoroutine(TierChangeReorganization());
					}
					
					Env.supplyCollector.UpdateBaseDescriptor();
				}
			}
		}

		/// <summary>
		/// Requires a selected plate, since GetSelection().Ref is read without a null check.
		/// </summary>
		public void OnBuyButtonPressed(CountableItem.Type currency, int price)
		{
			if (BuyButtonOverrideHandler != null)
			{
				BuyButtonOverrideHandler.Invoke();
				BuyButtonOverrideHandler = null;
			}
			else
			{
				StoreItemRef item = Env.play.rules.GetStoreItemOf(GetSelection().Ref.id);
				LoggerSingleton<AppLogger>.Warn("Buying {0} for {1} {2}", new object[] {
					item.id,
					price,
					currency
				});
				
				// A hard-currency purchase of an item still held as a temporary watchdog item is
				// re-priced from its remaining time. For example, 90 seconds left gives
				// GetConvertedHCPrice(time, 90); the int cast drops fractional seconds.
				if (currency == CountableItem.Type.hc)
				{
					WatchdogItem temporaryItem = Env.watchdog.GetItem(item.id);
					
					if (temporaryItem != null)
					{
						price = Env.play.rules.GetConvertedHCPrice(
							CountableItem.Type.time, 
							(int) (temporaryItem.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
					}
				}
				
				// Passes Buy as the callback, with conversion enabled.
				Env.play.TryToBuy(item, currency, price, true, Buy);
			}
		}

		public override void OnPlateClicked(TreeNodePlate plate)
		{
			if (_lastClickedPlate == plate)
			{
				return;
			}
			_lastClickedPlate = plate;
			
			// A locked plate is not selectable: the selection is cleared and its info is shown
			// without a store item.
			if (plate.State == TreeNodePlateState.LOCKED)
			{
				ResetSelection();
				UpgradeInfoPlate.ShowItemInfo(null, plate as UpgradeNodePlate, infoProvider);
			}
			else
			{
				SetSelection(plate);
			}
		}

		/// <summary>
		/// The upgrade counts as selected when its plate is available or its store item is still
		/// active in the watchdog. Only then do parameters show the upgrade's value and the power
		/// show its bonus. The info panel is shown for any selected plate, since storeItem is
		/// looked up whenever a plate is selected.
		/// </summary>
		protected override void OnSelectionChanged(TreeNodePlate selectedPlate)
		{
			UpgradeRef selectedUpgrade = null;
			bool selected = false;
   
			StoreItemRef storeItem = null;
			string selectedParameterId = string.Empty;

			if (selectedPlate != null)
			{
				selectedUpgrade = selectedPlate.Ref as UpgradeRef;
				storeItem = Env.play.rules.GetStoreItemOf(selectedUpgrade.id);
                selected = (selectedPlate.State == TreeNodePlateState.AVAILABLE) || ((Env.watchdog.GetItem(storeItem.id) != null));

				if (selected)
				{
					Assertion.Check(storeItem != null, "Can't find store item for {0}!", new object[] { selectedUpgrade.id });
				}
				selectedParameterId = selectedUpgrade.parameter_id;
			}
			else
			{
				_lastClickedPlate = null;
			}

			UpdateParameters(selectedUpgrade, selected);
			UpdatePower(selected ? selectedUpgrade : null);
			UpdateBuyButtons(storeItem, selectedPlate);
			// With no selection the icon gets the short name of an empty parameter id.
			if (_icon != null)
			{
				_icon.Select(infoProvider.GetUpgradeParameterShortName(selectedParameterId));
			}
		}

		/// <summary>
		/// Earned means owned in the inventory or still held as an active watchdog item.
		/// </summary>
		protected override bool IsRefEarned(string id)
		{
			return Env.play.rules.gameState.Inventory.HasUpgrade(id) ||
			       (Env.watchdog.GetItem(Env.play.rules.GetStoreItemOf(id).id) != null);
		}

		protected override bool IsRefLocked(string id)
		{
			return Env.play.rules.IsUpgradeLocked(id);
		}

		protected override List<TreeNodeRef> GetRefs()
		{
			// Returns upgrades of every tier for the item; CreatePlate discards those outside the
			// current tier.
			return UpgradeRef.GetAll(Reference, infoProvider.Id).Cast<TreeNodeRef>().ToList();
		}

		protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef)
		{
			UpgradeRef upgradeRef = nodeRef as UpgradeRef;
			return new Vector3(GetLevelX(upgradeRef.level), GetParameterY(infoProvider.GetParameterType(upgradeRef.parameter_id)));
		}

		protected override void Populate()
		{
			// Resets the tier plate to no upgrade so it stays empty unless CreatePlate finds a
			// tier-type upgrade in the current tier.
			BaseTierUpgradePlate.Init(this, null);
			base.Populate();
		}

		/// <summary>
		/// Returns null for upgrades of other tiers and for base tier-type upgrades, which go to
		/// BaseTierUpgradePlate instead. It adds created plates to _plates itself.
		/// </summary>
		protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			UpgradeRef upgradeRef = nodeRef as UpgradeRef;
			
			// create plate for specified tier only
			if (infoProvider.UpgradeTier != upgradeRef.tier)
			{
				return null;
			}

			if (upgradeRef is BaseUpgradeRef && (upgradeRef as BaseUpgradeRef).parameter_type == BaseUpgradeRef.Type.tier)
			{
				BaseTierUpgradePlate.Init(this, upgradeRef);
				return null;
			}

			TreeNodePlate plate = CreatePlate(upgradeRef.level, upgradeRef.parameter_id);
			plate.Init(this, nodeRef);
			_plates.Add(plate);
			return plate;
		}

		protected override void DestroyPlate(TreeNodePlate plate)
		{
			plate.Remove();
		}

		protected override void OnDeactivate()
		{
			Analytics.Calculator.ClearWUS_USGUID();
			
			GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
			ClearAll();
		}
		
		public override string TopPanelTitle
		{
			get
			{
				return infoProvider.GetUpgradeScreenTitle();
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return infoProvider.BottomBoardCategory; }
		}

		public override bool IsCached()
		{
			return true;
		}
		
		public override string GetScreenName()
		{
			// Yields "baseUpgrade" for a BaseDescriptor, "weaponUpgrade" for any other provider,
			// and "Upgrade" before Init.
			return (infoProvider != null ? (infoProvider is BaseDescriptor ? "base" : "weapon") : string.Empty) + "Upgrade";
		}

		public override bool HasBackButton
		{
			get { return true; }
		}
		
		private void Awake()
		{
			// UpdateParametersLock expects one of these animations to be a
			// UIAnimationMoveAbsolute.
			_lockLineAnimations.PopulateFrom(LockLine.gameObject, true, a => a.id == "change");
		}

		/// <summary>
		/// Activates one parameter plate per distinct non-hidden parameter id, in first-seen order.
		/// Unused plates stay inactive, and parameters beyond the plate count get no plate.
		/// </summary>
		private void InitParameters()
		{
			_maxLevel = 0;
			
			Array.ForEach(Parameters, p => p.gameObject.SetActive(false));

			int tier = infoProvider.UpgradeTier;
			List<UpgradeRef> upgs = Reference.GetAll<UpgradeRef>().FindAll(u => u.upgradable_item_id == infoProvider.Id && u.tier == tier);
			foreach (UpgradeRef upg in upgs)
			{
				if (upg.level > _maxLevel)
				{
					_maxLevel = upg.level;
				}
			}
			
			List<string> params_ = 
				upgs.Where(u => !Env.play.IsUpgradeHidden(u))
					.Select(u => u.parameter_id).Distinct().ToList();
			
			for (int i = 0; i < Parameters.Length; i++)
			{
				if (params_.Count > 0)
				{
					UpgradeParameterPlate plate = Parameters[i];
					plate.gameObject.SetActive(true);
					plate.Init(infoProvider, params_.First());
					params_.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
		}

		private void UpdateParameters(UpgradeRef upgradeRef, bool available)
		{
			foreach (UpgradeParameterPlate plate in Parameters)
			{
				if (plate.gameObject.activeSelf)
				{
					if (upgradeRef != null && plate.Id == upgradeRef.parameter_id)
					{
						// A selection that is not available shows a change of 0.
						plate.Select(available ? upgradeRef.parameter_value : 0f);
					}
					else
					{
						plate.Unselect();
					}
					plate.UpdateValue();
				}
			}
		}

		/// <summary>
		/// With an upgrade, the label shows current power, a colour tag from UpgradedPowerColor,
		/// then "+" and the bonus; power 120 with bonus 15 gives "120", the tag, then "+15". Blink
		/// components are added only once and replayed on each call.
		/// </summary>
		private void UpdatePower(UpgradeRef upgradeRef)
		{
			int power = Env.play.GetPower(infoProvider);

			if (upgradeRef != null)
			{
				PowerLabel.nonLocalizedText = string.Format("{0}{2}+{1}", power, upgradeRef.power, UIUtil.ToNGUIString(UpgradedPowerColor));
			}
			else
			{
				PowerLabel.nonLocalizedText = power.ToString();
			}

			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				UIAnimationShaderDistortionTextureLabel powerLabelBlink = UIAnimationPresets.SetupPresetSmallBlink(NGUITools.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>(PowerLabel.gameObject));
				powerLabelBlink.ForcePlay();

				UIAnimationAlpha powerTitleBlink = NGUITools.AddMissingComponent<UIAnimationAlpha>(PowerTitleLabel.gameObject);
				powerTitleBlink.Setup(1, 0.7f, 0, 0.25f, Interpolators.EasingType.Linear)
					.SetLoopParameters(true, false)
					.ForcePlay();
			}
		}

		private void UpdateBuyButtons(StoreItemRef storeItem, TreeNodePlate selectedPlate)
		{
			if (storeItem != null)
			{
				UpgradeNodePlate selectedNode = selectedPlate as UpgradeNodePlate;

				UpgradeInfoPlate.ShowItemInfo(storeItem, selectedNode, infoProvider);
			}
			else
			{
				UpgradeInfoPlate.Hide();
			}
		}

		private void UpdateTopPlate()
		{
			UIAnimationPresets.SetTextAndAnimate(Name, infoProvider.GetLocalizedName(), 0.4f, 0.3f, 0.5f); 
			UIAnimationPresets.SetTextAndAnimate(CategoryLabel, infoProvider.GetCategoryName(), 0.4f, 0.7f, 0.5f);
			UIAnimationPresets.SetTextAndAnimate(TierLabel, infoProvider.GetTierName(), 0.4f, 0.5f, 0.5f);
			Stars.SetCount(infoProvider.Tier);
		}

		/// <summary>
		/// Example: UpgradeCounts [0, 3, 6] with 4 upgrades owned stops at index 2 (6 &gt; 4), so
		/// _firstLockedLevel is 3; with 6 owned no count exceeds it and the result stays 0.
		/// Requires a requirements entry for this item and tier.
		/// </summary>
		private void UpdateLockPlate()
		{
			string id = infoProvider.Id;
			int tier = infoProvider.UpgradeTier;
			
			int upgradeOwned = Env.play.rules.GetUpgradesNumber(id);
			UpgradeRequirementsRef req = Reference.GetAll<UpgradeRequirementsRef>().Find(
				r => r.upgradable_item_id == id && r.upgrade_tier == tier);
			_firstLockedLevel = 0;
			for (int i = 0; i < req.UpgradeCounts.Count; i++)
			{
				int upgradeCount = req.UpgradeCounts[i];
				if (upgradeCount > upgradeOwned)
				{
					_firstLockedLevel = i + 1;
					break;
				}
			}
		}
		
		/// <summary>
		/// Stops an icon load still in progress and removes its loading indicator before starting
		/// over; stopping by name works because the coroutine is also started by name.
		/// </summary>
		private void InitItemIcon()
		{
			StopCoroutine("IconLoadingCoroutine");
			if (_loadingIndicator != null)
			{
				UnityEngine.Object.Destroy(_loadingIndicator);
			}
			StartCoroutine("IconLoadingCoroutine");
		}
		
		/// <summary>
		/// Replaces the current icon. If the item's asset bundle pack is not up to date, a loading
		/// indicator is shown while the pack loads, polling once per frame until the load callback
		/// fires.
		/// </summary>
		private IEnumerator IconLoadingCoroutine()
		{
			if (_icon != null)
			{
				UnityEngine.Object.Destroy(_icon.gameObject);
			}
			
			string packId = null;
			if (infoProvider.Ref is IPackRef)
			{
				packId = (infoProvider.Ref as IPackRef).pack_id;
			}
			
			bool wasLoading = false;
			
			if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId))
			{
				DLC.AssetBundlePack.Status packStatus = Env.dlc.dlc.GetPackStatus(packId);
				
				if (packStatus != DLC.AssetBundlePack.Status.UpToDate)
				{
					GameObject loadingIndicator = Utils.LoadAndInstantiate("GUI/Common/Prefabs/LoadingIndicator");
					_loadingIndicator = loadingIndicator;
					Utils.PlaceUnderAndApplyLayer(loadingIndicator, IconParent);
					loadingIndicator.transform.SetLocalScale(0.4f);
					wasLoading = true;
					
					bool loaded = false;
					Env.dlc.dlc.Load(packId, () => loaded = true, false, false);
					
					while (!loaded)
					{
						yield return new WaitForEndOfFrame();
					}
					
					UnityEngine.Object.Destroy(loadingIndicator);
				}
			}
			
			string path = infoProvider.GetUpgradeIconPath();
			if (!string.IsNullOrEmpty(path))
			{
				_icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
				Utils.PlaceUnder(_icon.gameObject, IconParent);
				infoProvider.SetupUpgradeIcon(_icon);
				
				if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
				{
					IconParent.gameObject.AddComponent<UIAnimationAlphaPanel>()
						.Setup(0f, 1f, 0f, 0.5f, Interpolators.EasingType.Linear)
						.Play();
				}
			}
			
			// recheck
			if (wasLoading)
			{
				// Autoselection may have found nothing while the pack was loading, so it is
				// retried.
				AutoselectNextItem();
			}
		}

		private UpgradeNodePlate CreatePlate(int level, string parameterId)
		{
			UpgradeNodePlate plate = UpgradeNodePlate.Create();
			Utils.PlaceUnder(plate.gameObject, NodesParent);
			plate.transform.localPosition = new Vector3(GetLevelX(level), GetParameterY(infoProvider.GetParameterType(parameterId)));
			plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;

			return plate;
		}

		/// <summary>
		/// The line is shown only when the highest level is locked, and it is disabled first even
		/// when it stays visible. It moves only when more than 1 unit from its target, animating
		/// from its current position to the new X at the same Y.
		/// </summary>
		private void UpdateParametersLock()
		{
			LockLine.gameObject.SetActive(false); 
			LockLine.gameObject.SetActive(IsLevelLocked(_maxLevel));
            _lockLineAnimations.Stop();

            var lockX = GetLockX();
            if (Mathf.Abs(LockLine.localPosition.x - lockX) > 1f)
            {
                var lockLineAnimMove =
                    _lockLineAnimations.Find(a => a is UIAnimationMoveAbsolute) as UIAnimationMoveAbsolute;
                lockLineAnimMove.Setup(LockLine.localPosition, new Vector2(lockX, LockLine.localPosition.y), 0.4f, 0.4f, Interpolators.EasingType.CircularOut);

                _lockLineAnimations.Play();
            }			
		}

		private TreeNodePlate GetSelection()
		{
			return _plates.Find(plate => plate.Selected);
		}

		/// <summary>
		/// Returns -1 when no plate has that parameter.
		/// </summary>
		private int GetMaxParameterUpgrade(string parameterId)
		{
			int max = -1;
			foreach (TreeNodePlate plate in _plates)
			{
				UpgradeRef upg = plate.Ref as UpgradeRef;
				if (upg.parameter_id == parameterId && upg.level > max)
				{
					max = upg.level;
				}
			}

			return max;
		}
		
		private bool IsLevelLocked(int level)
		{
			// With _firstLockedLevel 3, levels 3 and up are locked; with 0 nothing is.
			return (_firstLockedLevel > 0) && (level >= _firstLockedLevel);
		}
		
		private float GetLockX()
		{
			// Places the line half a step past the last unlocked level, shifted by XPadding: with
			// _firstLockedLevel 3 it is 149 - 15 + 512 + 128 = 774.
			return XOffset + XPadding + XStep * (_firstLockedLevel - 1) + XStep / 2;
		}
		
		private float GetLevelX(int level)
		{
			return XOffset + XStep * level;
		}

		/// <summary>
		/// Returns 0 when no parameter plate has the given type.
		/// </summary>
		protected float GetParameterY(string type)
		{
			foreach (UpgradeParameterPlate plate in Parameters)
			{
				if (plate.Type == type)
				{
					return YOffset + plate.transform.localPosition.y;
				}
			}

			return 0f;
		}
		
		/// <summary>
		/// Staggers plates by 0.02 s and skips 2 frames before growing them; anims may be null when
		/// nothing needs to wait for them.
		/// </summary>
		private void PlayPlatesAppearAnimations(UIAnimationList anims)
		{
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0f)
			{
				float delay = 0f;
				foreach (TreeNodePlate plate in _plates)
				{
					UIAnimation showAnim = 
						Utils.CheckAndAdd<UIAnimationScaleAbsolute>(plate.gameObject)
							.Setup(0.001f, 1f, delay, 0.3f, Interpolators.EasingType.CircularOut)
							.SetSkipFrame(2)
							.ForcePlay();
					showAnim.destroyOnFinish = true;
					
					if (anims != null)
					{
						anims.Add(showAnim);
					}
					
					delay += 0.02f;
				}
			}
		}

		/// <summary>
		/// Tutorial setting can suppress autoselection here.
		/// </summary>
		private void AutoselectNextItem()
		{
			if (TutorialProps.SkipAutoselectUpgrade)
			{
				return;
			}

			StartCoroutine(AutoselectNextItem(0f));
		}

		/// <summary>
		/// Gives up if the selection changed during the delay. Otherwise it picks the available
		/// plate with the lowest level, breaking ties toward the higher row: level 1 at y -66
		/// scores 100066 and beats level 1 at y -200 with 100200. If none is available the
		/// selection is cleared.
		/// </summary>
		private IEnumerator AutoselectNextItem(float delay)
		{
			TreeNodePlate wasSelected = GetSelection();
			
			yield return new WaitForSeconds(delay);
			
			if (GetSelection() != wasSelected)
			{
				yield break;
			}

			TreeNodePlate nextPlate = _plates
				.Where(p => p.State == TreeNodePlateState.AVAILABLE).OrderBy(
					p => ((p.Ref as UpgradeRef).level * 100000) - (p.transform.localPosition.y))
					.FirstOrDefault();
			
			SetSelection(nextPlate);
		}
	}
}
