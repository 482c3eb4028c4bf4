/*
 * Drives the menu's bottom tab bar. It turns tab selections into screen switches, slides itself in
 * and out, locks tabs from tutorial flags, and keeps badge counters and a timed VIP tab up to
 * date. Awake caches the resting position and hooks TabControl.OnSelected, Start subscribes to
 * game messages whose handlers call the Refresh methods, and OnDestroy drops every subscription.
 * Reinit is the main entry point: it records the requested visibility and play callback, and
 * animates only on a real visibility change. It then re-applies locks, badges, the VIP tab and the
 * layout in that order, and tab widths are recomputed whenever the set of visible tabs changes.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;
using Zenmetor.ContractKiller3.GUI;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// TabControl supplies the ordered tab items that GetItems and RefreshLayout walk, and it
    /// raises the selection event handled by OnSelected.
    /// </summary>
    [RequireComponent(typeof (TabControl))]
    public class BottomBoard : MonoBehaviour, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageOverrideChanged.ISubscriber, MessageSupplyChanged.ISubscriber, MessageWatchdogItemAdded.ISubscriber, MessageWatchdogItemExpired.ISubscriber
    {
        private const string _path = "GUI/Menu/Prefabs/BottomBoard";

        /// <summary>
        /// Each value except None matches one tab button in Select; None clears the selection
        /// instead.
        /// </summary>
        public enum Category
        {
            None,
            Home,
            Store,
            Craft,
            Base,
            Social,
            PVP,
            VIP,
            Campaign
        }

        public TabControl TabControl;
        public TabButton HomeButton;
        public TabButton StoreButton;
        public TabButton CraftButton;
        public TabButton BaseButton;
        public TabButton SocialButton;
        public TabButton PVPButton;
        public TabButton VIPButton;
        public TabButton CampaignButton;
        public GameObject PlayButton;
        public GameObject PlayButtonShadow;
        public UILabel PlayButtonLabel;
        public BadgeVisual StoreBadge;
        public BadgeVisual CraftBadge;
        public BadgeVisual BaseBadge;
		public GameObject MapBadge;
        public LabelLocalization MapBadgeLabel;
		public GameObject SocialBadge;
        public LabelLocalization SocialBadgeLabel;
        public GameObject SupplyBadge;
        public LabelLocalization SupplyBadgeLabel;
        public WatchdogTimerPlate VIPButtonTimerPlate;
        public GameObject VIPToReward;
        public LabelLocalization VIPAmountToReward;

        /// <summary>
        /// Set by Reinit; when it is null the play button is hidden and the Campaign button is
        /// shown in its place.
        /// </summary>
        private System.Action _onPlayEvent;
        /// <summary>
        /// Resting local position captured in Awake; Reinit slides the bar between it and a point
        /// 200 units lower.
        /// </summary>
        private Vector2 _localPos;
        /// <summary>
        /// Last visibility requested through Reinit, compared with the new request to tell a show
        /// or hide transition from a repeated call.
        /// </summary>
        private bool _active;

        public void Reinit(bool shouldBeActive, System.Action onPlay)
        {
            // Only a false-to-true or true-to-false change animates; calling Reinit again with the
            // same value falls through to a plain SetActive.
            var activeChanged = !_active && shouldBeActive;
            var deactiveChanged = _active && !shouldBeActive;

            _active = shouldBeActive;
            _onPlayEvent = onPlay;

            PlayButton.SetActive(_onPlayEvent != null);
            // The Play and Campaign buttons exclude each other, so the bar shows exactly one of
            // them.
            CampaignButton.gameObject.SetActive(!PlayButton.activeSelf);
            var disabledPos = _localPos + new Vector2(0, -200);

            if (activeChanged)
            {
                gameObject.SetActive(true);
                gameObject
                    .AddMissingComponent<UIAnimationMoveAbsolute>()
                    .Setup(disabledPos, _localPos, 0.0f, 0.5f, Interpolators.EasingType.CircularOut)
                    .ForcePlay(null);
            }
            else if (deactiveChanged)
            {
                // The object is deactivated in the animation's completion callback, so the bar
                // stays visible while it slides down instead of vanishing at once.
                gameObject
                    .AddMissingComponent<UIAnimationMoveAbsolute>()
                    .Setup(_localPos, disabledPos, 0.0f, 0.5f, Interpolators.EasingType.Linear)
                    .ForcePlay(() => gameObject.SetActive(false));
            }
            else
            {
                gameObject.SetActive(_active);
            }

            // Locks go first because the badge refreshes read LockableButton.IsLocked to suppress
            // badges on locked tabs; RefreshLayout runs last so the widths reflect the final VIP
            // tab state.
            UpdateLocks();
            RefreshBadges();
            RefreshVIPButton();
            RefreshLayout();
        }

        public void UpdateLocks()
        {
            SetButtonLocked(HomeButton, TutorialProps.HomeLocked);
            SetButtonLocked(StoreButton, TutorialProps.StoreLocked);
            SetButtonLocked(CraftButton, TutorialProps.CraftLocked);
            SetButtonLocked(BaseButton, TutorialProps.BaseUpgradeLocked);
            SetButtonLocked(SocialButton, TutorialProps.SocialLocked);
            SetButtonLocked(PVPButton, TutorialProps.PvPLocked);
            SetButtonLocked(CampaignButton, TutorialProps.CampaignLocked);
        }

        public void SetPlayButtonLock(bool locked)
        {
            PlayButtonShadow.SetActive(locked);
            PlayButtonLabel.alpha = locked ? 0.2f : 1f;
        }

        /// <summary>
        /// Maps the selected tab to a screen switch by reference comparison; a button not listed
        /// here does nothing.
        /// </summary>
        private void OnSelected(TabButton button)
        {
            if (button == HomeButton)
            {
                ScreensManager.Instance.SwitchTo<LandingScreen>();
            }
            else if (button == StoreButton)
            {
                ScreensManager.Instance.SwitchTo<StoreCategoriesScreen>();
            }
            else if (button == CraftButton)
            {
                // Craft reuses StoreScreen, switched into craft mode through the init callback.
                ScreensManager.Instance.SwitchTo<StoreScreen>(s => (s as StoreScreen).InitAsCraft());
            }
            else if (button == BaseButton)
            {
                ScreensManager.Instance.SwitchTo<BaseCategoriesScreen>();
            }
            else if (button == SocialButton)
            {
                ScreensManager.Instance.SwitchTo<SocialScreen>();
                // Opening the social screen clears its attack badge.
                HideSocialBadge();
            }
            else if (button == PVPButton)
            {
                ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
            }
            else if (button == VIPButton)
            {
                ScreensManager.Instance.SwitchTo<VIPEventScreen>();
            }
            else if (button == CampaignButton)
            {
                GoToCampaign();
            }
        }

        public void OnPlayTapped()
        {
            // Relies on Reinit having supplied a callback; the play button is only active when it
            // did.
            _onPlayEvent();
        }

        public void OnOverrideChanged()
        {
            RefreshVIPButton();
            RefreshBadges();
        }

        public void OnWatchdogItemExpired(string itemId)
        {
            RefreshVIPButton();
        }

        public void OnWatchdogItemAdded(string itemId)
        {
            RefreshVIPButton();
        }

        /// <summary>
        /// Only a resume (pause false) triggers a refresh, so the VIP tab and its timer are re-read
        /// after the app was suspended.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                RefreshVIPButton();
            }
        }

        public void Select(BottomBoard.Category category)
        {
            switch (category)
            {
                case BottomBoard.Category.Home:
                    TabControl.SelectItem(HomeButton, false);
                    break;
                case BottomBoard.Category.Store:
                    TabControl.SelectItem(StoreButton, false);
                    break;
                case BottomBoard.Category.Craft:
                    TabControl.SelectItem(CraftButton, false);
                    break;
                case BottomBoard.Category.Base:
                    TabControl.SelectItem(BaseButton, false);
                    break;
                case BottomBoard.Category.Social:
                    TabControl.SelectItem(SocialButton, false);
                    break;
                case BottomBoard.Category.PVP:
                    TabControl.SelectItem(PVPButton, false);
                    break;
                case BottomBoard.Category.VIP:
                    TabControl.SelectItem(VIPButton, false);
                    break;
                case BottomBoard.Category.Campaign:
                    TabControl.SelectItem(CampaignButton, false);
                    break;
                case BottomBoard.Category.None:
                    ResetSelection();
                    break;
            }
        }

        public void OnSupplyChanged()
        {
            RefreshSupplyBadge();
        }

        /// <summary>
        /// Only hard currency changes matter here, because RefreshVIPButton shows how much hard
        /// currency is still needed for the VIP reward.
        /// </summary>
        public void OnCountableAmountChanged(string id, int amount)
        {
            if (id == CountableItem.id(CountableItem.Type.hc))
            {
                RefreshVIPButton();
            }
        }
        
        /// <summary>
        /// Splits the screen width among the visible tabs so that Home is the narrow one and every
        /// other tab gets a double width; Home takes whatever is left after the others. Example:
        /// width 1000 with 5 visible tabs gives small 1000/9 = 111, big 222 and Home 1000 - 222*4 =
        /// 112. Tabs are then placed left to right from x = -500, each centred on its slot, with
        /// its collider and sprite resized to match.
        /// </summary>
        private void RefreshLayout()
        {
            Assertion.Check(TabControl.Items != null);
            var width = Utils.GetWidth();
            var itemsCount = GetItems().Count();
            var smallItemWidth = width/(2*itemsCount - 1);
            var bigItemWidth = smallItemWidth * 2;
            var homeButtonWidth = width - bigItemWidth * (itemsCount - 1);
            
            var itemPos = -width/2;
            foreach (var item in GetItems())
            {
                // Home is recognised by its GameObject, and its width absorbs the integer-division
                // remainder.
                int itemWidth = item == HomeButton.gameObject? homeButtonWidth:bigItemWidth;

                int itemX = itemPos + itemWidth / 2;
                var pos = item.transform.localPosition;
                pos.x = itemX;
                item.transform.localPosition = pos;
                var size = item.GetComponent<BoxCollider>().size;
                size.x = itemWidth;
                item.GetComponent<BoxCollider>().size = size;
                item.GetComponent<UISprite>().width = itemWidth;
                itemPos += itemWidth;
            }
        }

        /// <summary>
        /// Cached once so Reinit's slide animations return to the same resting point rather than to
        /// wherever an earlier animation left the object.
        /// </summary>
        private void Awake()
        {
            _localPos = transform.localPosition;
            TabControl.OnSelected += OnSelected;
        }

        /// <summary>
        /// Subscriptions made here are removed in OnDestroy. The social badge is fetched only here;
        /// after that it is only ever hidden.
        /// </summary>
        private void Start()
        {
  			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
            GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
            GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
            RefreshSocialBadge();
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Yields tabs in TabControl order, which is the left-to-right layout order, and skips the
        /// VIP tab while it is inactive so a hidden VIP tab gets no width.
        /// </summary>
        private IEnumerable<GameObject> GetItems()
        {
            for (var i = 0; i < TabControl.Items.Count; ++i)
            {
                var button = TabControl.Items[i].gameObject;
                if (button == VIPButton.gameObject && !button.activeSelf)
                    continue;
 
                yield return button;
            }
        }

        /// <summary>
        /// Hides the badge first, then waits until the mail service is ready and requests mail
        /// tagged Defense or DefenseBrag; the result arrives later in OnMailReceived.
        /// </summary>
        private void RefreshSocialBadge()
        {
			HideSocialBadge();
			List<string> tags = new List<string>{"Defense", "DefenseBrag"};
            new ActionSequence(
                new ActionTrigger(() => Env.mail.IsReadyToGetMail()),
                new ActionCall(() => 
				{
					Env.mail.GetMail(OnMailReceived, () => {}, 0, true, tags );
				}
                )
            ).Start();
        }

        private void HideSocialBadge()
        {
            SocialBadge.SetActive(false);
        }

		/// <summary>
		/// Runs after an asynchronous mail request, so it first uses Unity's overloaded null check
		/// to return if this component was destroyed in the meantime, and it ignores responses
		/// while the board is inactive.
		/// </summary>
		private void OnMailReceived(zenmetor.Telbeto.GetMailResponse response)
		{
            if (this == null || gameObject == null) { return; }
			if (response != null && response.messages != null && gameObject.activeInHierarchy)
			{
				// Only unread messages with subject Defense are counted, so DefenseBrag messages
				// are fetched but never counted. Example: two unread Defense messages and one read
				// one give a badge reading 2.
				int attacksCount = response.messages != null ? response.messages.Count(m => !m.isRead && m.subject == "Defense") : 0;
				bool isActive = attacksCount > 0 && !SocialButton.gameObject.GetComponent<LockableButton>().IsLocked();
				SocialBadge.SetActive(isActive);
                SocialBadgeLabel.nonLocalizedText = attacksCount.ToString();
				// The static-data flag is set before the dialog is created, so the battle log
				// dialog opens only while that flag is still false.
				if (isActive && !Env.staticData.NewAttackBattleLogShowed)
				{
					Env.staticData.NewAttackBattleLogShowed = true;
					NewBattleLogDialog.Create(response.messages);
				}

			}
		}		
        
        private void ResetSelection()
        {
            TabControl.ResetSelection(false);
        }

        private void GoToCampaign()
        {
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true);
        }

        /// <summary>
        /// The supply badge is also refreshed on its own through OnSupplyChanged.
        /// </summary>
        private void RefreshBadges()
        {
            RefreshStoreBadge();
            RefreshCraftBadge();
            RefreshBaseBadge();
            RefreshChapterBadge();
            RefreshSupplyBadge();
        }

        /// <summary>
        /// A badge appears only when the play model reports an item with a store badge and the
        /// Store tab is unlocked; Refresh(null) is the hidden case.
        /// </summary>
        private void RefreshStoreBadge()
        {
            var item = Env.play.GetStoreItemWithBadgeInStore();
            var showBadge = item != null && !StoreButton.gameObject.GetComponent<LockableButton>().IsLocked();
            if (showBadge)
            {
                var text = Strings.GetString(item.Get_lid_store_badge_text());
                StoreBadge.Refresh(text, item.Get_category_badge_color(), item.Get_category_badge_text_color());
            }
            else
                StoreBadge.Refresh(null);
        }

        private void RefreshCraftBadge()
        {
            var item = Env.play.GetStoreItemWithBadgeInCraft();
            // Number of store-craft items that the rules say can be crafted right now.
            var penddingAmount = Env.play.GetStoreItemsInStoreCraftCategory().Where(s => Env.play.rules.CanBeCraftedNow(s)).Count();
            var showBadge = (item != null || penddingAmount > 0) && !CraftButton.gameObject.GetComponent<LockableButton>().IsLocked();
            if (showBadge)
            {
                // An item's own badge text takes priority; otherwise the craftable count is shown
                // without item colours. For example, no badged item and 3 craftable items give a
                // badge reading 3.
                var text = item!= null? Strings.GetString(item.Get_lid_craft_badge_text()):penddingAmount.ToString();
                CraftBadge.Refresh(text,
                                   item != null ? item.Get_category_badge_color() : null,
                                   item != null ? item.Get_category_badge_text_color() : null);
            }
            else
                CraftBadge.Refresh(null);
        }

        private void RefreshBaseBadge()
        {
            var droneCount = Env.play.GetDroneBadgeCount();
            // A zero drone count passes null, the same hidden case the other badges use.
            BaseBadge.Refresh(droneCount > 0 ? droneCount.ToString() : null);
		}
		
		private void RefreshChapterBadge()
		{
            var chapter = Env.play.GetChapterWithBadge();
            var showBadge = chapter != null && !CampaignButton.gameObject.GetComponent<LockableButton>().IsLocked();
            MapBadge.SetActive(showBadge);
            if(showBadge)
            {
                // The label is only rewritten while the badge is visible.
                MapBadgeLabel.nonLocalizedText = Strings.GetString(chapter.Get_lid_badge_text());
            }
		}

        private void RefreshSupplyBadge()
        {
            // All four conditions must hold: the collector is full, the promotion isn't
            // tutorial-locked, Home is unlocked, and the current screen is not the landing screen.
            var showBadge =    Env.supplyCollector.full 
                            && !TutorialProps.CollectSupplyPromotionLocked
                            && !HomeButton.gameObject.GetComponent<LockableButton>().IsLocked()
                            && ScreensManager.Instance.GetCurrentScreen().GetType() != typeof(LandingScreen);

            SupplyBadge.SetActive(showBadge);
            SupplyBadgeLabel.nonLocalizedText = "!";
        }

		private void SetButtonLocked(TabButton button, bool locked)
		{
            button.GetComponent<LockableButton>().SetLocked(locked);
		}

		/// <summary>
		/// Shows the VIP tab only when the current VIP event has a watchdog timer under its id.
		/// While the tab is shown, it fills in the timer and the hard currency still needed for the
		/// reward, hiding that amount at zero, and calls TryShowNewVIPEventPopup.
		/// </summary>
		private void RefreshVIPButton()
		{
			var wasActive = VIPButton.gameObject.activeSelf;
			var vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();
			var timer = vipEvent != null ? Env.watchdog.GetItem(vipEvent.id) : null;
			VIPButton.gameObject.SetActive(timer != null);
			if (timer != null)
			{
				VIPButtonTimerPlate.Init(timer);
                
				var hcToReward = Env.play.GetHCToVIPReward();
                VIPToReward.SetActive(hcToReward > 0);
                if (hcToReward > 0)
                {
                    VIPAmountToReward.nonLocalizedText = hcToReward.ToString("n0");
                }

                Env.events.TryShowNewVIPEventPopup();
			}
			// A change in VIP visibility changes the tab count, so the layout must be recomputed.
			if (wasActive != VIPButton.gameObject.activeSelf)
			{
				RefreshLayout();
            }
        }

		/// <summary>
		/// Runs every frame so the gifting call follows the Campaign button, which Reinit toggles:
		/// it passes false while Campaign is visible and true otherwise.
		/// </summary>
		private void Update()
		{
            if(CampaignButton.gameObject.activeSelf)
            {
                AAds_Wrapper.Instance.ShowOrHideGifting(false);
            }else
            {
                AAds_Wrapper.Instance.ShowOrHideGifting(true);
            }
        }
    }
}
