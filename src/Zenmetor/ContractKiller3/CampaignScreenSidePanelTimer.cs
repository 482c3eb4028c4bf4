/*
 * Shows the side panel for a mission that is waiting for a reset timer, with a countdown and a buy
 * button that unlocks the mission set early. Init reads the reset time and picks the store item
 * whose item id equals the mission set's id. It then rebuilds the buy button and always locks
 * Play. Update counts down and hides the panel once the reset time has passed. A successful
 * purchase unlocks the set, hides this panel and asks the campaign screen to show the panel for
 * the selected plate again.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelTimer : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelTimerReset";

		public LabelLocalization TitleLabel;
		public LabelLocalization TextLabel1;
		public LabelLocalization TextLabel2;
		public LabelLocalization TextLabel3;
		public UISprite MissionLine;
		public UIWidget Background;
		public LabelLocalization TimerLabel;
		public Transform BuyButtonPlace;

		private DateTime _timerFinishTime;
		/// <summary>
		/// Limits the countdown work in Update to about once per second instead of every frame.
		/// </summary>
		private DoRarely _timerDoRarely = new DoRarely();
		
		private StoreItemRef _storeItem;
		private StoreBuyButton _buyButton;

		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return Create(parentScreen, PREFAB_PATH);
		}

		public override Vector2 GetSize()
		{
			return Background.localSize;
		}

		public override void Init(MissionRef mission, bool cheat)
		{
			_timerFinishTime = Env.play.GetTimeWhenMissionResets(mission);
			
			_storeItem = Env.play.reference.GetAll<StoreItemRef>().Find(i => i.Get_item_id() == mission.missions_set_ref.id); 

			// Init can run more than once on the same panel, so the old button is destroyed to
			// avoid stacking buttons under BuyButtonPlace.
			if(_buyButton != null)
			{
				Destroy(_buyButton.gameObject);
			}
			_buyButton = StoreBuyButton.CreateButton(_storeItem, BuyButtonPlace, (currency, price) =>
			                                         Env.play.TryToBuy(
				                                         _storeItem,
				                                         currency,
				                                         price,
				                                         true,
				                                         (item, currency_, price_, withConversion) =>
				                                         {
					                                         // Runs from TryToBuy's success callback. Hiding and
					                                         // re-showing the side panel lets the selected
					                                         // mission pick its panel again now that the set is
					                                         // unlocked.
					                                         Env.play.UnlockRepeatableMissionsSet(item.id, currency_, withConversion);
					                                         
					                                         _campaignScreen.HideCurrentSidePanel();
					                                         _campaignScreen.ShowSidePanelForSelectedPlate();
				                                         }));

			// Animations for high quality
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				// Mission briefing title
				var briefingTitle = TitleLabel.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>();
				briefingTitle.Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();

				// Mission briefing text
				var briefingText1 = TextLabel1.gameObject.AddMissingComponent<UIAnimationTypingText>();
				briefingText1.Setup(0.7f, 0.5f, EasingType.Linear).Pause().Play();
				
				var briefingText2 = TextLabel2.gameObject.AddMissingComponent<UIAnimationTypingText>();
				briefingText2.Setup(1.1f, 0.5f, EasingType.Linear).Pause().Play();
				
				var briefingText3 = TextLabel3.gameObject.AddMissingComponent<UIAnimationTypingText>();
				briefingText3.Setup(1.5f, 0.5f, EasingType.Linear).Pause().Play();

				// Mission briefing title horizontal line
				var briefingTitleLine = MissionLine.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>();
				briefingTitleLine.Setup(new Vector2(0.1f, 1), new Vector2(1, 1), 0.3f, 0.3f, EasingType.Linear).ForcePlay();
			}
			
			// Play stays locked for the whole time this panel is shown.
			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
		}

		public void OnBuyButtonClicked()
		{
		}

		private void Update()
		{
			if (_timerDoRarely.DoEvery(1.0f))
			{
				// Compared against server time rather than the device clock.
				var now = Env.serverTime.UtcNow;
				if (now > _timerFinishTime)
				{
					_campaignScreen.HideCurrentSidePanel();
				}
				else
				{
					var timeDifference = _timerFinishTime - now;
					// Shown as hh:mm:ss with two digits each; 1 h 5 min 9 s appears as 01:05:09.
					TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeDifference.Hours, timeDifference.Minutes, timeDifference.Seconds);
				}
			}
		}
	}
}
