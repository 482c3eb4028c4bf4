/*
 * Upgrade node in the tree that also tracks an upgrade still running on the watchdog. Init and
 * TryFinishUpgrade look up the node's store item and its watchdog entry. While an entry exists,
 * the stats are hidden and Update runs a countdown. At expiry TryFinishUpgrade checks again and
 * either restarts the timer or plays the completion animations. Awake creates the selection
 * animations and collects the "complete" and "unlock" lists, so it must run before these are used.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public class UpgradeNodePlate : TreeNodePlate
	{
		#region Prefab Setup

		public GameObject Normal;
		
		public UISpriteCustom Icon;

		//navigation background
		public UISpriteCustom AvailableBack;
		public UISpriteCustom SelectedBack;
		public UISpriteCustom EarnedBack;

		//upgrade locked background
		public UISprite LockedBack;

		public LabelLocalization ValueLabel;

		public Material AtlasWithHighlight;

		public Material IconAtlas;
		public Material IconAtlasGrayScale;

		public GameObject StatsGroup;

		public GameObject TimerGroup;
		public UITimerLabel TimerLabel;

		public GameObject ContentGroup;

		#endregion
		
		private UIAnimationAlpha _selectionAnim;
		private UIAnimationScaleAbsolute _selectionAnimLooped;

		private UIAnimationList _completeAnims = new UIAnimationList(8);
		private UIAnimationList _unlockAnims = new UIAnimationList(8);

		private float _timerBeforeUpgradeEnd;

		public static UpgradeNodePlate Create()
		{
			return UIElement.Create<UpgradeNodePlate>("GUI/Menu/Prefabs/UpgradeNodePlate");
		}

		public override void Init(TreeNodesScreen parent, TreeNodeRef nodeRef)
		{
			base.Init(parent, nodeRef);
			AvailableBack.alpha = 1.0f;
			SelectedBack.alpha = 1.0f;
			EarnedBack.alpha = 1.0f;
			LockedBack.alpha = 1.0f;

			Selection.gameObject.SetActive(false);

			var upgradeRef = nodeRef as UpgradeRef;
			Icon.spriteName = (parent as UpgradesScreen).infoProvider.GetUpgradeParameterShortName(upgradeRef.parameter_id);
			Icon.ResizeToSpriteSize();
			// Two-section format: 2.5 shows "+2.5", -3 shows "-3", and 0 falls into the first
			// section and shows "+0".
			ValueLabel.nonLocalizedText = upgradeRef.parameter_value.ToString("+0.#;-0.#");
			_timerBeforeUpgradeEnd = 0;
			
			// if the upgrade is still in progress
			var item = Env.play.rules.GetStoreItemOf(_ref.id);
			var upgradeProgress = Env.watchdog.GetItem(item.id);
			
			if (upgradeProgress != null)
			{
				StatsGroup.SetActive(false);
				ValueLabel.gameObject.SetActive(false);
				// StartUpgradeTimer also forces AVAILABLE, replacing the LOCKED state set by base
				// Init.
				StartUpgradeTimer(Env.watchdog.GetSecondsToEndWatchdog(upgradeProgress.Id));
			}
			else
			{
				_timerBeforeUpgradeEnd = 0;
				TimerGroup.SetActive(false);
				StatsGroup.SetActive(true);
				ValueLabel.gameObject.SetActive(true);
			}
		}

		public override void SetSelection(bool selected)
		{
			Selected = selected;

			// Before Awake, or while the completion animations play, only Selected is recorded.
			// PlayEarned and the unlock callback reapply it afterwards.
			if (_selectionAnim != null && !_completeAnims.IsPlaying())
			{
				if (selected)
				{
					Selection.gameObject.SetActive(true);
					_selectionAnimLooped.Play();
					_selectionAnim.Setup(0, 1, 0.0f, 0.1f, EasingType.Linear).ForcePlay();
				}
				else
				{
					// Deselection stops the pulse and fades the highlight out over 0.1 seconds,
					// deactivating it only when the fade ends.
					_selectionAnimLooped.Stop();

					// play end animation and disable
					_selectionAnim.Setup(1, 0, 0.0f, 0.1f, EasingType.Linear).ForcePlay(() =>
					{
						                           Selection.gameObject.SetActive(false);
					                           });
				}
			}
		}

		public override void SetState(TreeNodePlateState state)
		{
			var item = Env.play.rules.GetStoreItemOf(_ref.id);
			var upgradeProgress = Env.watchdog.GetItem(item.id);
			
			State = state;
			Locked.SetActive(State == TreeNodePlateState.LOCKED);
			// A running upgrade keeps the available look and hides the earned look whatever the
			// state.
			Available.SetActive(State == TreeNodePlateState.AVAILABLE || upgradeProgress!=null);
			Earned.SetActive(State == TreeNodePlateState.EARNED && upgradeProgress==null);
			Icon.overrideMaterial = state == TreeNodePlateState.LOCKED ? IconAtlasGrayScale : IconAtlas;
		}

		public override void PlayEarnedAnimation()
		{
			TryFinishUpgrade();
		}
		
		public override void PlayUnlockedAnimation()
		{
			Locked.gameObject.SetActive(true);
			Available.gameObject.SetActive(true);
			_selectionAnim.Stop();
			// onFinish is cleared before the replay and the new callback is set after it starts.
			// When the longest unlock animation ends, the node becomes AVAILABLE and its selection
			// is reapplied.
			_unlockAnims.GetLongest().onFinish = null;
			_unlockAnims.ForcePlay();
			_unlockAnims.GetLongest().onFinish = () =>
			{
				SetState(TreeNodePlateState.AVAILABLE);
				SetSelection(Selected);
			};
		}
		
		private void TryFinishUpgrade()
		{
			var item = Env.play.rules.GetStoreItemOf(_ref.id);
			var upgradeProgress = Env.watchdog.GetItem(item.id);
			if (upgradeProgress != null)
			{
				StatsGroup.SetActive(false);
				ValueLabel.gameObject.SetActive(false);
				StartUpgradeTimer(Env.watchdog.GetSecondsToEndWatchdog(upgradeProgress.Id));
			}
			else
			{
				StatsGroup.SetActive(true);
				ValueLabel.gameObject.SetActive(true);
				PlayEarned();
			}
		}

		private void StartUpgradeTimer(float seconds)
		{
			SetState(TreeNodePlateState.AVAILABLE);
			// Hours are turned on only above 3600 seconds, so exactly 3600 leaves them off.
			TimerLabel.Hours = (seconds > 3600);
			TimerGroup.SetActive(true);
			_timerBeforeUpgradeEnd = seconds;
			TimerLabel.UpdateTimer((int)_timerBeforeUpgradeEnd);
		}

		private void PlayEarned()
		{
			_timerBeforeUpgradeEnd = 0;

			SetSelection(Selected);

			Available.gameObject.SetActive(true);
			Earned.gameObject.SetActive(true);
			TimerGroup.SetActive(false);
			_selectionAnim.Stop();

			// Same clear-then-set pattern as the unlock path. EARNED is applied only when the
			// longest completion animation ends, and selection is reapplied then only if the node
			// is unselected.
			_completeAnims.GetLongest().onFinish = null;
			_completeAnims.ForcePlay();
			_completeAnims.GetLongest().onFinish = () =>
			{
				SetState(TreeNodePlateState.EARNED);
				if (!Selected)
				{
					SetSelection(Selected);
				}
			};
		}

		protected virtual void Awake()
		{
			AvailableBack.overrideMaterial = AtlasWithHighlight;
			SelectedBack.overrideMaterial = AtlasWithHighlight;
			EarnedBack.overrideMaterial = AtlasWithHighlight;
			_selectionAnim = Selection.gameObject.AddComponent<UIAnimationAlpha>();

			_selectionAnimLooped = ContentGroup.AddComponent<UIAnimationScaleAbsolute>();
			// While selected, ContentGroup pulses between scale 1 and 1.03 over one second.
			_selectionAnimLooped.Setup(1f, 1.03f, 0.0f, 1.0f, EasingType.SinusoidalInOut);
			_selectionAnimLooped.SetLoopParameters(true, true);

			_completeAnims.PopulateFrom(gameObject, true, a => a.id == "complete");
			_unlockAnims.PopulateFrom(gameObject, true, a => a.id == "unlock");
		}
		
		protected override void Update()
		{
			base.Update();
			if(_timerBeforeUpgradeEnd > 0)
			{
				// The countdown uses real time and shows truncated whole seconds. Reaching zero
				// hands off to TryFinishUpgrade, which restarts the timer if the watchdog still
				// holds the item.
				_timerBeforeUpgradeEnd -= Env.realTime.Delta;
				if (_timerBeforeUpgradeEnd <= 0)
				{
					TryFinishUpgrade();
				}
				else
				{
					TimerLabel.UpdateTimer((int)_timerBeforeUpgradeEnd);
				}
			}
		}
	}
}
