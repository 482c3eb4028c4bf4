/*
 * Runs the store panel for a mystery box. On activation it looks up an alternative box with the
 * same item id and the same ordered content list, fills a wrap grid with one plate per content
 * entry, and scrolls a chosen plate to the centre. When a box has fewer than eight entries, the
 * plates repeat. Every frame, LateUpdate scales and fades each plate and its label by how far the
 * plate sits from the horizontal centre of the viewport. A purchase goes through Env.play.TryToBuy
 * and then BuyAndOpenMysteryBox, whose callback stops running coroutines and starts SpinCoroutine
 * with the rewards. Deactivation runs any reward actions still pending in
 * _pendingGiveRewardActions, removes the plates and turns screen switching back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;
using Action = System.Action;

namespace Zenmetor.ContractKiller3 {
    public partial class StoreScreenContentMysteryBox : StoreScreenContent {
        public GameObject DragCollider;
        public UIScrollView ScrollView;
        public UIWrapContent Grid;
        public LabelLocalization ItemName;
        public LabelLocalization ItemDescription;
        public GameObject CongratulationLabel;
        public GameObject ClaimButton;
        public GameObject StopButton;
        public StoreBuyButton BuyButtonNormal;
        public StoreBuyButton BuyButtonAlternative;
        public LabelLocalization BuyButtonAlternativeLabel;

        // Constants
        private const float MAX_SPEED = 3700f;
        private const float ACCELERATION = 10000f;
        private const float DEACCELERATION = 3000f;
        private const float DELAY_AFTER_MAX_SPEED = 0.1f;
        private const float DELAY_AFTER_STOP = 0.1f;
        private const float AUTO_STOP_COUNTDOWN = 120f;
        private const float MAX_SPEED_AFTER_STOP = 3700f;
        private const float FOCUS_DAMPING = 3f;
        private const float FOCUS_MAX_TIME = 3.5f;

        // Fields
        private MysteryBoxRef _item;
        private MysteryBoxRef _alternativeItem;
        private float _itemLabelsAlpha;
        private bool _onlyCenteredItemVisible;
        private bool _stopped;
        private bool _claimed;
        private Camera _camera;
        private float _appearAnimationTime;
        private List<MysteryBoxContentItemPlate> _plates = new List<MysteryBoxContentItemPlate>();
        private List<Action> _pendingGiveRewardActions = new List<Action>();

        // Animated properties
        public float AlphaFrom;
        public float ScaleFrom = 0.8f;
        public float ScaleTo = 1.2f;
        private bool _itemLabelsVisible = true;
        public float AlphaTo = 1f;
        public float WidthFactor = 1f;
        public float LabelAlphaFactor = 5f;
        public Interpolators.EasingType ScaleEasing = Interpolators.EasingType.BackIn;

        public override bool IsForStoreItem(StoreItemRef storeItem) {
            return storeItem is MysteryBoxRef;
        }

        /// <summary>
        /// Records the claim in _claimed and hides the claim button; OnStop below does the same for
        /// _stopped and the stop button.
        /// </summary>
        public void OnClaim() {
            _claimed = true;
            ToggleClaimButton(false);
        }

        public void OnStop() {
            _stopped = true;
            ToggleStopButton(false);
        }

        protected override void OnActivate() {
            base.OnActivate();
            CustomAndroidUtils.isMysteryBoxActive = true;

            // Takes the first registered UICamera; GetViewPosXForPlate uses it to turn plate world
            // positions into viewport coordinates.
            _camera = UICamera.list[0].cachedCamera;
            _item = ItemRef as MysteryBoxRef;
            // A match must share the item id, be a different instance, and list the same
            // storeItemIds in the same order. Find returns null when nothing matches, and
            // SetupBuyButtons then hides the alternative button.
            _alternativeItem = Env.play.reference.GetAll<MysteryBoxRef>().Find(m => {
                return m.Get_item_id() == _item.Get_item_id() && m != _item && m.items.Select(i => i.storeItemId).SequenceEqual(_item.items.Select(i => i.storeItemId));
            });

            Init();
        }

        protected override void OnDeactivate() {
            base.OnDeactivate();
            CustomAndroidUtils.isMysteryBoxActive = false;
            // Actions queued here run before the list is cleared, so rewards that are still
            // pending get applied when the screen closes.
            _pendingGiveRewardActions.ForEach(a => a.Invoke());
            _pendingGiveRewardActions.Clear();
            RemoveAllItems();
            ToggleScreenSwitchEnabled(true);
        }

        protected void OnBuy(MysteryBoxRef mysteryBox, CountableItem.Type currency, int price) {
            // Only inside the TryToBuy callback is screen switching locked and are the buy buttons
            // hidden; OnItemGiven receives the rewards once the box is opened.
            Env.play.TryToBuy(mysteryBox, currency, price, true, (i, c, p, b) => {
                ToggleScreenSwitchEnabled(false);
                HideBuyButtons();
                Env.play.BuyAndOpenMysteryBox(i, c, p, b, OnItemGiven);
            });
        }

        /// <summary>
        /// Works in two phases. First it scrolls at a constant speed until a plate with the wanted
        /// id enters the left part of the view. Then it moves that plate toward the viewport
        /// centre, finishing within one unit or after FOCUS_MAX_TIME seconds. Drag is disabled for
        /// the whole run.
        /// </summary>
        private IEnumerator FocusOn(string storeItemId, float speed, bool smooth, float damping) {
            // Setup
            ToggleDragEnabled(false);
            MysteryBoxContentItemPlate focusedPlate = null;
            bool focused = false;
            float maxSpeed = 0f;
            float maxDist = 0f;
            float timeoutTime = FOCUS_MAX_TIME;

            while (!focused) {
                if (focusedPlate == null) {
                    // No plate chosen yet
                    foreach (MysteryBoxContentItemPlate plate in _plates) {
                        if (plate.Item.id == storeItemId) {
                            float x = GetViewPosXForPlate(plate);
                            float dist = 0.5f - x;

                            // Because dist is 0.5 minus the viewport x, only plates with x
                            // strictly between 0 and 0.2 qualify. For example, x = 0.1 gives dist
                            // 0.4, which is accepted. That distance is stored as maxDist for the
                            // slowdown.
                            if (dist > 0.3f && dist < 0.5f) {
                                focusedPlate = plate;
                                maxSpeed = speed;
                                maxDist = dist;
                                break;
                            }
                        }
                    }

                    // Move continuously
                    ScrollView.MoveRelative(new Vector3(Time.deltaTime * speed, 0, 0));
                } else {
                    // A plate has been chosen, focus on it now
                    float dist = 0.5f - GetViewPosXForPlate(focusedPlate);
                    // Converts the viewport fraction into width units through Utils.GetWidth, so
                    // the one-unit stop test below uses the same scale.
                    float localDist = dist * Utils.GetWidth();

                    // Timeout
                    timeoutTime -= Time.deltaTime;
                    // The timeout counts down only after a plate has been chosen, so the search
                    // phase has no time limit.
                    if (Mathf.Abs(localDist) <= 1 || timeoutTime < 0) {
                        focused = true;
                    } else {
                        // Move
                        float distFactor = dist / maxDist;
                        // Speed stays at maxSpeed until half of maxDist has been covered, because
                        // Lerp clamps a factor above 1. It then falls linearly: at dist 0.1 of
                        // maxDist 0.4, the factor is 0.25 × 2 = 0.5, which gives half speed.
                        speed = Mathf.Lerp(0f, maxSpeed, distFactor * 2);
                        // In non-smooth mode each frame covers the fraction deltaTime × damping of
                        // the remaining distance. Init passes damping 10, so at 0.016 s per frame
                        // about 16% of the gap closes per frame.
                        float delta = smooth ? Time.deltaTime * speed * Mathf.Sign(localDist) : Mathf.Lerp(0f, localDist, Time.deltaTime * damping);
                        ScrollView.MoveRelative(new Vector3(delta, 0f, 0f));
                    }
                }

                // Each loop pass performs one movement step per rendered frame.
                yield return new WaitForEndOfFrame();
            }

            // Restore drag enabled
            ToggleDragEnabled(true);

            yield return null;
        }

        protected override void Awake() {
            base.Awake();
            UIPanel scrollViewPanel = ScrollView.GetComponent<UIPanel>();
            Vector4 r = scrollViewPanel.baseClipRegion;
            // Widens the scroll panel clip region to the full width from Utils.GetWidth, so plates
            // across the whole screen stay visible.
            r.z = Utils.GetWidth();
            scrollViewPanel.baseClipRegion = r;
        }

        void LateUpdate() {
            // Animate plates
            const float minPlateScale = 0.01f;
            // Plates fade in over 0.4 s and grow from scale 0.01 over 0.2 s with circOut easing;
            // Init resets _appearAnimationTime to restart this.
            float plateAppearAlpha = Mathf.Lerp(0, 1, _appearAnimationTime / 0.4f);
            float plateScale = Interpolators.circOut(Mathf.Lerp(minPlateScale, 1, _appearAnimationTime / 0.2f), 0 , 1, 1);
            _appearAnimationTime += Time.deltaTime;

            // Label alpha moves toward its target at 2 per second, so a full fade takes half a
            // second.
            _itemLabelsAlpha = Mathf.MoveTowards(_itemLabelsAlpha, _itemLabelsVisible ? 1f : 0, Time.deltaTime * 2);

            // Animate
            float rtFactor = _onlyCenteredItemVisible ? 4 : WidthFactor;
            Interpolators.Interpolator interpolator = Interpolators.GetInterpolator(ScaleEasing);
            foreach (MysteryBoxContentItemPlate plate in _plates) {
                float viewPosX = GetViewPosXForPlate(plate);
                // rt is 1 at the centre and 0 at a distance of 0.5 / rtFactor. For example, with
                // WidthFactor 1 and viewPosX 0.75, rt = 1 − 0.5 = 0.5 before easing.
                float rt = 1f - Mathf.Clamp(2f * Mathf.Abs(viewPosX - 0.5f) * rtFactor, 0, 1f);
                float rtt = interpolator(rt, 0f, 1f, 1f);
                float s = Mathf.Lerp(ScaleFrom, ScaleTo, rtt) * plateScale;
                plate.cachedTransform.localScale = new Vector3(s, s, s);
                float alpha = Mathf.Lerp(AlphaFrom, AlphaTo, rtt) * plateAppearAlpha;
                plate.Widget.alpha = alpha;
                // Labels use their own factor: with LabelAlphaFactor 5, a label is fully
                // transparent once its plate is 0.1 or more from the centre.
                plate.Label.alpha = _itemLabelsAlpha * (1f - Mathf.Clamp(2f * Mathf.Abs(viewPosX - 0.5f) * LabelAlphaFactor, 0, 1f));
            }
        }

        private void Init() {
            // Init labels
            ItemName.nonLocalizedText = Env.play.GetLocalizedName(_item);
            CongratulationLabel.gameObject.SetActive(false);
            ItemName.gameObject.SetActive(true);
            ItemDescription.gameObject.SetActive(true);
            // The description names only the first content entry; if the rules say that item
            // cannot be added, the generic description is used instead.
            StoreItemRef mysteryBoxItem = Env.play.reference.Get<StoreItemRef>(_item.items.First().storeItemId);
            string itemName = Strings.GetStringFormat(mysteryBoxItem.Get_lid(), mysteryBoxItem.Get_amount());
            bool canAdd = Env.play.rules.CanBeAdded(mysteryBoxItem.Get_item_id());
            ItemDescription.nonLocalizedText = canAdd ? Strings.GetStringFormat("LID_MYSTERY_BOX_DESCRIPTION", itemName) : Strings.GetString("LID_MYSTERY_BOX_GENERIC_DESCRIPTION");

            // Hide buttons
            ToggleClaimButton(false);
            ToggleStopButton(false);
            ToggleBlocker(false);

            ToggleLabelsVisible(true);
            ToggleOnlyCenteredItemVIsible(false);

            SetupBuyButtons();
            PopulateItems();

            // Scroll towards the first item
            _appearAnimationTime = 0f;
            // Stops any earlier focus or spin coroutine so it cannot drive the scroll view at the
            // same time as the new focus.
            StopAllCoroutines();
            if (_plates.Count > 0) {
                StartCoroutine(FocusOn(_plates.First().Item.id, 2000f, false, 10));
            }
        }

        private void PopulateItems() {
            RemoveAllItems();

            // Short lists repeat until they reach at least eight plates. For 3 entries: (8 / 3 +
            // 1) × 3 = (2 + 1) × 3 = 9 plates; for 8 or more entries, one plate each.
            int plateCount = _item.items.Count < 8 ? (8 / _item.items.Count + 1) * _item.items.Count : _item.items.Count;
            for (int i = 0; i < plateCount; i++) {
                int j = i % _item.items.Count;
                MysteryBoxRef.MysteryBoxItem mysteryBoxItemData = _item.items[j];
                StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(mysteryBoxItemData.storeItemId);

                // Skipped entries leave no plate behind, so the plate count can be lower than
                // computed and can even be zero.
                if (storeItem == null || !Env.play.rules.CanBeAdded(storeItem.Get_item_id())) {
                    continue;
                }

                MysteryBoxContentItemPlate plate = MysteryBoxContentItemPlate.Create();
                Utils.PlaceUnderAndApplyLayer(plate.gameObject, Grid.transform);
                // Tells each plate whether it comes from the first content entry of the box.
                plate.Init(storeItem, j == 0);
                _plates.Add(plate);
            }

            // Runs after every plate is parented, so the wrap grid lays them all out before the
            // scroll view resets.
            Grid.SortBasedOnScrollMovement();
            ScrollView.ResetPosition();
        }

        private float GetViewPosXForPlate(MysteryBoxContentItemPlate plate) {
            // A viewport x of 0 is the left edge and 1 is the right edge; 0.5 is the centre used
            // by the animation and focus logic.
            return _camera.WorldToViewportPoint(plate.cachedTransform.position).x;
        }

        private void RemoveAllItems() {
            _plates.ForEach(i => i.Remove());
            _plates.Clear();
        }

        private void OnItemGiven(List<KeyValuePair<string, Action>> rewardsAndActions) {
            // Stops the focus coroutine so it cannot fight the spin over the scroll position.
            StopAllCoroutines();
            StartCoroutine(SpinCoroutine(rewardsAndActions));
        }

        private void SetupBuyButtons() {
            BuyButtonNormal.gameObject.SetActive(true);
            BuyButtonNormal.InitRegular(_item, (c, p) => OnBuy(_item, c, p));

            if (_alternativeItem != null) {
                BuyButtonAlternative.gameObject.SetActive(true);
                BuyButtonAlternative.InitRegular(_alternativeItem, (c, p) => OnBuy(_alternativeItem, c, p));
                BuyButtonAlternativeLabel.nonLocalizedText = Strings.GetStringFormat("LID_SPIN_X", _alternativeItem.Get_amount());
            } else {
                BuyButtonAlternative.gameObject.SetActive(false);
            }
        }

        protected override void HideBuyButtons() {
            BuyButtonNormal.gameObject.SetActive(false);
            BuyButtonAlternative.gameObject.SetActive(false);
        }

        private void ToggleClaimButton(bool show) {
            ClaimButton.SetActive(show);
        }

        private void ToggleStopButton(bool show) {
            StopButton.SetActive(show);
        }

        private void ToggleDragEnabled(bool dragEnabled) {
            DragCollider.SetActive(dragEnabled);
        }

        private void ToggleScreenSwitchEnabled(bool switchEnabled) {
            // Sets a global flag on the ScreensManager singleton; it stays off until OnDeactivate
            // sets it back.
            ScreensManager.Instance.IsSwitchEnabled = switchEnabled;
        }

        private void ToggleLabelsVisible(bool visible) {
            _itemLabelsVisible = visible;
        }

        private void ToggleOnlyCenteredItemVIsible(bool toggle) {
            _onlyCenteredItemVisible = toggle;
        }
    }
}
