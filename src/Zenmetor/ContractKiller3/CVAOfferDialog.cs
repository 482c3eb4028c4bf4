/*
 * Builds a modal dialog for a video-ad offer that shows one of three panels (watch, wait, reward)
 * and fills its texts and reward icon from the offer data. Create loads the prefab and toggles the
 * panel for the requested type. It keeps at most one live WAIT dialog in a static field and
 * returns that dialog again on repeated WAIT requests. Buttons are ignored until the show
 * animation finishes. Watching picks an ad zone from the offer, asks the ad wrapper to play it,
 * then closes. Destroy reports navigation analytics, runs the optional destroy callback and clears
 * the wait slot.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CVAOfferDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/CVADialog";

        public GameObject watchGroup;
        public  GameObject rewardGroup;
        public GameObject waitRewardGroup;
        
        public  StoreItemIcon Icon;
        public  LabelLocalization rewardCountText;
        
        public LabelLocalization watchTitle;
        public  LabelLocalization watchMessage1;
        public  LabelLocalization watchMessage2;
        
        public GameObject rewardStandardTitle;
        public GameObject reward2XTitle;
        public LabelLocalization reward2XLabel;
        public GameObject reward2XTitleHcIcon;
        public GameObject reward2XTitleScIcon;
        public GameObject reward2XTitleTcIcon;

        public enum DialogType
        {
            NONE = 0,
            WATCH,
            WAIT,
            REWARD,
        };

        public DialogType cvaDialogType { get; private set; }

        private Model.CVAOfferRef _offer;
        private bool _isCVAWatchStarted;
        private bool _isShowed;
        /// <summary>
        /// Shared by all instances. It is set when a WAIT dialog is created and cleared in that
        /// dialog's Destroy, so Create never makes a second WAIT dialog while one is alive.
        /// </summary>
        private static CVAOfferDialog _waitDialog = null;

        private Action _onDestroyAction;

        /// <summary>
        /// Navigation origin captured when the show animation ends. Destroy sends it, and it is
        /// still empty if the dialog closes before then.
        /// </summary>
        private string _originNav = string.Empty;

        /// <summary>
        /// Same as the two-argument Create, but also stores a callback that Destroy runs. If an
        /// existing WAIT dialog is returned, its earlier callback is replaced.
        /// </summary>
        public static CVAOfferDialog Create(Model.CVAOfferRef offer, DialogType dialogType, System.Action onDestroy)
        {
            var dlg = CVAOfferDialog.Create(offer, dialogType);
            dlg._onDestroyAction = onDestroy;
            return dlg;
        }

        public static CVAOfferDialog Create(Model.CVAOfferRef offer, DialogType dialogType)
        {
			// A repeated WAIT request returns the live dialog without changing its offer or
			// panels.
			if (dialogType == DialogType.WAIT && _waitDialog != null)
			{
				return _waitDialog;
			}

            CVAOfferDialog dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as CVAOfferDialog;
            dlg.watchGroup.SetActive(dialogType == DialogType.WATCH);
            dlg.rewardGroup.SetActive(dialogType == DialogType.REWARD);
            dlg.waitRewardGroup.SetActive(dialogType == DialogType.WAIT);
            dlg.SetOffer(offer);
            dlg.cvaDialogType = dialogType;
            dlg.Init();

            if (dialogType == DialogType.WAIT)
            {
                _waitDialog = dlg;
            }

            return dlg;
        }

        public static CVAOfferDialog GetActiveWaitDialog()
        {
            return _waitDialog;
        }

        public void OnClosePressed()
        {
            // Taps before the show animation finishes are ignored.
            if (!_isShowed)
            {
                return;
            }

            Destroy();
        }

        void Update()
        {
            // A global flag closes this dialog on the next frame and is then reset. If the dialog
            // is not yet shown, OnClosePressed returns early, so the flag is still reset but the
            // dialog stays open.
            if(Env.isCVA)
            {
                OnClosePressed();
                Env.isCVA = false;
            }
        }

        public void OnWatchVideoPressed()
        {
            if (!_isShowed)
            {
                return;
            }

            ADebug.Log("DDD: CVAOfferDialog.OnWatchVideoPressed -> " + _offer.id);

            // Uses a zone id containing "test2" and replaces that marker with the lower-cased
            // endpoint name. For example, zone "abc_test2" with endpoint "Prod" gives "abc_prod".
            // If several zones match, the last one wins; zones without the marker are never used.
            string zoneId = string.Empty;
            foreach (var zone in _offer.adColonyZoneIds)
            {
                if (zone.Contains("test2"))
                {
                    if (Env.ids.telbeToEndPoint.ToString().ToLower().Equals("test"))
                    {
                        zoneId = zone.Replace("test2", "test");
                    }
                    else
                    {
                        zoneId = zone.Replace("test2", Env.ids.telbeToEndPoint.ToString().ToLower());
                    }
                }
            }

            // With no matching zone nothing is played and only an error is logged, but the dialog
            // still closes below.
            if (!string.IsNullOrEmpty(zoneId))
            {
                AAds_Wrapper.buttonCVAPressed = true;
                AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, zoneId);
            }
            else
            {
				ADebug.LogError ("DDD: CVAOfferDialog.onWatchVideoPressed -> Failed to show adColony video with id = " + _offer.id);
            }

			// Set before Destroy so that Destroy does not clear the pending ad analytics.
			_isCVAWatchStarted = true;
            Destroy();
        }

        public override void Destroy()
        {
            // Reports the origin saved in ShowScaleAnimationFinished.
            Env.gameAnalytics.NAV__NAVIGATION(_originNav);

            base.Destroy();

            _onDestroyAction.InvokeEvent();

            // Frees the static slot so the next WAIT request creates a new dialog.
            if(cvaDialogType == DialogType.WAIT)
            {
                _waitDialog = null;
            }
			// A WATCH dialog closed without starting the video clears the pending ad analytics.
			if (!_isCVAWatchStarted && cvaDialogType == DialogType.WATCH)
			{
				Env.gameAnalytics.Clear_CVA_AD();
			}
        }

        public override void ShowScaleAnimationFinished()
        {
            base.ShowScaleAnimationFinished();

            // Ad-window analytics are sent only for WATCH dialogs, once the dialog is shown.
            if (cvaDialogType == DialogType.WATCH)
            {
                Env.gameAnalytics.AD__AD_WINDOW(_offer);
            }

            // The navigation name is the class name plus the type, e.g. "CVAOfferDialogWAIT". The
            // origin is read after this report.
            Env.gameAnalytics.NAV__NAVIGATION("CVAOfferDialog" + cvaDialogType.ToString());
            _originNav = Analytics.Calculator.GetOriginNavigation();

            // From here on, the close and watch buttons respond.
            _isShowed = true;
        }
        
        private void SetOffer(Model.CVAOfferRef offer)
        {
            _offer = offer;

            // A null offer leaves all texts and icons as they are in the prefab.
            if(_offer == null)
            {
                return;
            }

            watchTitle.nonLocalizedText   = Strings.GetString(_offer.lid_titleOffer);
            watchMessage1.nonLocalizedText     = Strings.GetString(_offer.lid_text1Offer);
            watchMessage2.nonLocalizedText     = Strings.GetString(_offer.lid_text2Offer);

            //Reward
            rewardStandardTitle.SetActive(offer.eventType != Model.CVAOfferRef.EventType.MissionDoubleReward);
            // Exactly one of the two reward titles is shown; the 2x title is for
            // double-mission-reward offers.
            reward2XTitle.SetActive(offer.eventType == Model.CVAOfferRef.EventType.MissionDoubleReward);


            // The reward lookup is skipped for an empty reward id, and a missing reward leaves the
            // icon and count unset.
            var cvaReward = !string.IsNullOrEmpty(_offer.rewardItemId) ? Env.play.reference.Find<Model.RewardRef>(_offer.rewardItemId) : null;
            
            if(cvaReward != null)
            {
                if (offer.eventType == Model.CVAOfferRef.EventType.MissionDoubleReward)
                {
                    reward2XLabel.nonLocalizedText = "2x";

                    var prefabName = string.Empty;
                    
                    // Only the first non-zero currency is shown, checked in the order sc, tc, hc.
                    // For example, sc 0, tc 50, hc 10 shows 50 with the tc icon. If all three are
                    // zero, no count, icon or currency prefab is set.
                    if(cvaReward.sc != 0)
                    {
                        prefabName = "GUI/Menu/Prefabs/CurrencyScSmall";
                        rewardCountText.nonLocalizedText = cvaReward.sc.ToString();
                        reward2XTitleScIcon.SetActive(true);
                    }
                    else if(cvaReward.tc != 0)
                    {
                        prefabName = "GUI/Menu/Prefabs/CurrencyTcSmall";
                        rewardCountText.nonLocalizedText = cvaReward.tc.ToString();
                        reward2XTitleTcIcon.SetActive(true);
                    }
                    else if(cvaReward.hc != 0)
                    {
                        prefabName = "GUI/Menu/Prefabs/CurrencyHcSmall";
                        rewardCountText.nonLocalizedText = cvaReward.hc.ToString();
                        reward2XTitleHcIcon.SetActive(true);
                    }

                    // The currency prefab is placed under the icon's transform instead of calling
                    // Icon.Init.
                    if(!string.IsNullOrEmpty(prefabName))
                    {
                        GameObject currencyGo = Utils.LoadAndInstantiate(prefabName);
                        Utils.PlaceUnderAndApplyLayer(currencyGo, Icon.transform);
                    }
                }
                else if (cvaReward.store_item_ids.Count > 0)
                {
                    // Offers that are not double-reward show only the first store item of the
                    // reward; an unknown id leaves the icon unset.
                    var storeItem = Env.play.reference.Find<Model.StoreItemRef>(cvaReward.store_item_ids[0]);
                    if (storeItem != null)
                    {
                        Icon.Init(storeItem);
                    }
                }
            }
        }
    }
}
