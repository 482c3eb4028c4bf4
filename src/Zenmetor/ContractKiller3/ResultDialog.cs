/*
 * Builds the end-of-match result screen for either a mission or a duel, and then walks the player
 * through any follow-up dialogs. Each static factory loads the prefab and fills the outcome header
 * and objective panel. It then plays a stinger, lays out reward plates, records dropped items, and
 * stores the caller's continuation before calling Init. Tapping next (or starting the video offer)
 * runs a fixed chain: brag, store-item rewards, drops, then weapon parts one at a time, each step
 * passing the next as its close callback. The final step flushes the network queue, destroys the
 * dialog, invokes the continuation and releases the sound. The fields filled during creation are
 * the state that chain reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    public class ResultDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultDialog";
        
        public LabelLocalization Title;
        public GameObject ResultWin;
        public GameObject ResultLose;
        
        // mission objective
        public GameObject RegularObjective;
        public LabelLocalization ObjectiveLabel;

        public GameObject KillAllObjective;
        public LabelLocalization ValueKilled;

        public GameObject PlantBombObjective;
        public LabelLocalization BombsPlanted;

        public GameObject DestroyObjective;
        public LabelLocalization ValueDestroyed;

        public GameObject EliminateObjective;
        public LabelLocalization Name;
        public Transform IconParent;

        public GameObject PVPIcon;
        public GameObject Eliminated;
        public GameObject NotEliminated;

        public GameObject ClaimButton;
        public GameObject CVADoubleRewardButtons;
        public LabelLocalization LeaveLabel;

        public List<Transform> RewardPlatePositions = new List<Transform>();

        public BragInput BragInput;

        Action _onNextTapped;
        RewardRef _pveReward;
        List<StoreItemRef> _droppedItems;
        List<StoreItemRef> _droppedWeaponParts;

        CVAOfferRef _offer = null;
        bool _isCVAWatchStarted;
        MissionRef _mission;

        ISoundEffectInstance _sound = null;

        /// <summary>
        /// Mission flow: the mission is looked up from LastPlayedMissionID, the same id
        /// SetPVEResult uses to find the offer, so both describe the mission just played.
        /// </summary>
        public static ResultDialog CreateFromMission(bool win, RewardRef reward, List<string> droppedItems, Action onNextTapped)
        {
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            var mission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);
            dlg.SetPVEResult(win, mission);
            dlg.PlaySoundStinger(win);
            // Intel is passed as zero on a loss, so the intel plate only appears after a win.
            dlg.SetPVERewards(reward, win ? mission.intel : 0);
            dlg.SetDropRewards(droppedItems);
            dlg.SetupButtons(win);
            dlg.SetupBragInput(false);
            // The continuation is stored before Init and is only invoked from OnLastDialogClosed,
            // after the whole follow-up chain has finished.
            dlg._onNextTapped = onNextTapped;
            dlg.Init();  
            return dlg;
        }

        /// <summary>
        /// Duel flow: the win flag comes from the server reward data, and only on a win is the brag
        /// input enabled.
        /// </summary>
        public static ResultDialog CreateFromDuel(RewardData reward, List<string> droppedItems, Action onNextTapped)
        {
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            dlg.SetPVPEResult(reward.Win);
            dlg.PlaySoundStinger(reward.Win);
            dlg.SetPVPRewards(reward);
            dlg.SetDropRewards(droppedItems);
            dlg.SetupButtons(reward.Win);
            dlg.SetupBragInput(reward.Win);
            dlg._onNextTapped = onNextTapped;
            dlg.Init();            
            return dlg;
        }
        
        void SetPVEResult(bool win, MissionRef mission)
        {
            _mission = mission;
            _offer = Env.play.rules.GetDoubleMissionRewardCVAOffer(Env.play.rules.gameState.LastPlayedMissionID);
            // The video option is offered only on a win, with an offer present, and when an ad is
            // preloaded for the first zone id that contains the lowercased telbeToEndPoint name.
            bool isCVA = win && _offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(_offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.telbeToEndPoint.ToString().ToLower())).FirstOrDefault());

            // Clearing the offer here means OnWatchCVAVideoTapped ignores taps, and
            // OnLastDialogClosed skips the analytics clear, whenever the video option was not
            // shown.
            if(!isCVA)
                _offer = null;

            // Exactly one of the plain claim button and the double-reward buttons is visible,
            // chosen by the same flag.
            ClaimButton.SetActive(!isCVA);
            CVADoubleRewardButtons.SetActive(isCVA);
            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");

            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            bool isBossMission = false;

            switch (mission.objective)
            {
                case ObjectiveType.KillAll:
                    // Relies on the running objective being an ObjectiveKillAll whenever the
                    // mission objective is KillAll; the same pairing is assumed in the next two
                    // cases.
                    var objKillAll = GameplayController.ObjectiveController.Objective as ObjectiveKillAll;
                    var enemiesKilled = objKillAll.EnemiesKilled;
                    UIAnimationPresets.SetCountAndAnimate(ValueKilled, enemiesKilled, 1.8f);
                    ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringResultMessage(mission.objective);
                    break;

                case ObjectiveType.PlantBomb:
                    var objPlantBomb = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
                    var bombsPlanted = objPlantBomb.BombsPlanted;
                    UIAnimationPresets.SetCountAndAnimate(BombsPlanted, bombsPlanted, 1.8f);
                    ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringResultMessage(mission.objective), bombsPlanted);
                    break;

                case ObjectiveType.DestroyObject:
                    var objDestroyObject = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
                    // The destroyed-objects price is floored to a whole number, e.g. 1234.7
                    // becomes 1234, which the "n0" format shows with group separators such as
                    // 1,234.
                    int value = (int)Mathf.FloorToInt(objDestroyObject.ObjectsDestroyedPrice);
                    UIAnimationPresets.SetCountAndAnimate(ValueDestroyed, value, 1.8f, (f) => f.ToString("n0"));
                    ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringResultMessage(mission.objective), value.ToString("n0"));
                    break;

                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                {
                    // All five boss objective types share this branch: boss name,
                    // eliminated/not-eliminated marker from the win flag, and a boss icon loaded
                    // from the mission's result icon path.
                    isBossMission = true;
                    Name.nonLocalizedText = Strings.GetString(mission.lid_boss_name);

                    Eliminated.SetActive(win);
                    NotEliminated.SetActive(!win);

                    var icon = Utils.LoadAndInstantiate(mission.icon_prefab_path_result);
                    Assertion.Check(icon != null, "Cannot load icon from \"{0}\"", mission.icon_prefab_path_result);

                    // The loaded icon is parented under IconParent so it sits in the eliminate
                    // panel's layout.
                    Utils.PlaceUnder(icon, IconParent);

                    var atlas = icon.GetComponentInChildren<UIWidget>();
                    Assertion.Check(atlas != null, "Cannot find Widget component on icon loaded from \"{0}\"", mission.icon_prefab_path_result);

                    atlas.width = Mathf.RoundToInt(atlas.width);
                    atlas.height = Mathf.RoundToInt(atlas.height);

                    ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringResultMessage(mission.objective), Strings.GetString(mission.lid_boss_name));

                    break;
                }

                default:
                    ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringResultMessage(mission.objective);
                    break;
            }

            // Panel visibility is set after the switch. Boss objectives show the eliminate panel.
            // Any other objective shows the regular panel, with at most one of the three counter
            // sub-panels; objectives hitting the default case show none.
            RegularObjective.SetActive(!isBossMission);
            EliminateObjective.SetActive(isBossMission);

            KillAllObjective.SetActive(mission.objective == ObjectiveType.KillAll);
            PlantBombObjective.SetActive(mission.objective == ObjectiveType.PlantBomb);
            DestroyObjective.SetActive(mission.objective == ObjectiveType.DestroyObject);

            PVPIcon.SetActive(false);
        }

        /// <summary>
        /// A duel never offers the video option and always uses the eliminate panel, showing the
        /// opponent's name and the PVP icon instead of a boss icon.
        /// </summary>
        void SetPVPEResult(bool win)
        {
            ClaimButton.SetActive(true);
            CVADoubleRewardButtons.SetActive(false);

            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");

            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            Name.nonLocalizedText = Env.staticData.OpponentName;

            Eliminated.SetActive(win);
            NotEliminated.SetActive(!win);

            PVPIcon.SetActive(true);

            RegularObjective.SetActive(false);
            EliminateObjective.SetActive(true);
        }

        /// <summary>
        /// The reward's sc amount is handed to the ad wrapper so a later double-reward video knows
        /// the amount involved.
        /// </summary>
        void SetPVERewards(RewardRef reward, int missionIntel)
        {
            _pveReward = reward;
            if (reward != null)
                AAds_Wrapper.Instance._doubleRewardCVAAmount = reward.sc;

            // The slot counter is passed by ref to every CreatePlate call, so each plate continues
            // from where the previous one left the counter, in the order intel, sc, hc, tc, xp.
            int position = 0;

            if (missionIntel > 0)
            {
                RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/IntelResultRewardPlate", missionIntel);
            }

            // The sc plate appears when sc is positive, or when hc and tc are both zero. For
            // example, sc=0, hc=5, tc=0 shows only an hc plate, while an all-zero reward still
            // shows an sc plate of 0.
            bool shouldDisplayScReward = _pveReward != null && (_pveReward.sc > 0 || (_pveReward.hc == 0 && _pveReward.tc == 0));
            if (shouldDisplayScReward)
            {
                RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/SCResultRewardPlate", _pveReward.sc);
            }

            if (_pveReward != null && _pveReward.hc > 0)
            {
                RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/HCResultRewardPlate", _pveReward.hc);
            }

            if (_pveReward != null && _pveReward.tc > 0)
            {
                RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/TCResultRewardPlate", _pveReward.tc);
            }
            
            // The xp plate is always created, with 0 when there is no reward object.
            RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/XPResultRewardPlate", _pveReward != null ? _pveReward.xp : 0);
        }

        /// <summary>
        /// Item ids are resolved to store items. Weapon parts are copied into their own list
        /// because ShowWeaponPartsDropIfNeeded removes entries from it as it goes. A null list
        /// leaves both fields null, so the drop steps are skipped.
        /// </summary>
        void SetDropRewards(List<string> droppedItems)
        {
            if (droppedItems != null)
            {
                _droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>(i)).ToList();
                _droppedWeaponParts = _droppedItems
                    .Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart())
                    .ToList();
            }
            else
            {
                _droppedItems = null;
                _droppedWeaponParts = null;
            }
        }

        void SetPVPRewards(RewardData reward)
        {
            int position = 0;
            // The tc plate shows the sum of the vault and supply amounts, e.g. 30 + 20 displays
            // 50.
            RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/TCResultRewardPlate", reward.ThirdCurrencyVault + reward.ThirdCurrencySupply);
            RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/VPResultRewardPlate", reward.VictoryPoints);
            // The AP and win-streak plates are added only while the player is in an event, i.e.
            // CurrentEventName is non-empty.
            bool inEvent = !string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName);

            if (inEvent)
            {
                //Set AP reward plate
                RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/APResultRewardPlate", reward.AP);

                var winStreak = Env.play.rules.gameState.consecutiveWins;
                // The streak plate needs at least two consecutive wins; with 3 it shows
                // LID_WINS_IN_A_ROW formatted with 3.
                if (winStreak > 1)
                {
                    RewardPlateAnimated.CreatePlate(ref position, RewardPlatePositions, "GUI/Menu/Prefabs/WinStreakResultRewardPlate", Strings.GetStringFormat("LID_WINS_IN_A_ROW", winStreak));
                }
            }
        }

        
        void SetupButtons(bool win)
        {
            LeaveLabel.nonLocalizedText = win ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_LEAVE");
        }

        void PlaySoundStinger(bool win)
        {
            // The instance is kept in _sound so OnLastDialogClosed can stop and dispose it when
            // the dialog goes away.
            _sound = SoundManager.SoundManager.Instance.GetEffectInstance(RefUtils.GetString(Env.play.reference, win ? "sting_mission_success" : "sting_mission_failure"));
            _sound.Play();
            SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, SoundManager.AudioType.Fx);
        }

        void SetupBragInput(bool bragEnabled)
        {
            BragInput.SetupBragInput(bragEnabled);
        }

        public override void Show()
        {
            base.Show();
        }

        public void OnWatchCVAVideoTapped()
        {
            // _isCVAWatchStarted blocks a second tap from starting another video once one has been
            // requested.
            if (_offer != null && !_isCVAWatchStarted)
            {
                String zoneId = Env.ids.FindEndPointZoneId(_offer.adColonyZoneIds);
                foreach (string s in _offer.adColonyZoneIds)     //Replaces test2 (hardcoded outside of the Adcolony interface) with the correct zone name.
                {
                    if (s.Contains("test2"))
                        zoneId = s.Replace("test2", Env.ids.telbeToEndPoint.ToString().ToLower());
                }

                ADebug.Log("DDD: ResultDialog.OnWatchCVAVideoTapped -> zone_id = " + zoneId);
                // An empty zone id only logs an error and leaves the dialog open with the started
                // flag still false, so the button can be tapped again.
                if (!String.IsNullOrEmpty(zoneId))
                {
                    _isCVAWatchStarted = true;
                    AAds_Wrapper.buttonCVAPressed = true;
                    // The mission id is saved before the ad is shown. The normal chain then
                    // continues at once through OnNextTapped, without waiting for the video to
                    // finish.
                    Env.play.SaveDoubleRewardCVAMission(_mission.id);
                    AAds_Wrapper.Instance.ShowCVAVideoAd( _offer.id, zoneId);
                    OnNextTapped();
                }
                else
                {
                    ADebug.LogError("DDD: ResultDialog.OnWatchCVAVideoTapped -> Failed to show video with id = " + _offer.id);
                }
            }
        }

        /// <summary>
        /// Shared entry point for the next/claim button and the video path; it starts the follow-up
        /// chain.
        /// </summary>
        public void OnNextTapped()
        {
            ShowBragIfNeeded();                    
        }

        void ShowBragIfNeeded()
        {
            // If the brag choice was already made inside the result screen, it is submitted
            // directly. Otherwise a separate brag dialog is opened and the chain resumes when it
            // closes.
            if (BragInput.IsEnabled)
            {
                if (BragInput.WasSelected)
                {
                    BragInput.Submit();
                    ShowRewardsIfNeeded();
                }
                else
                {
                    BragInputDialog.Create(ShowRewardsIfNeeded);
                }
            }
            else
            {
                ShowRewardsIfNeeded();
            }
        }

        void ShowRewardsIfNeeded()
        {
            // Only mission rewards carry store item ids, so duels always skip straight to drops.
            if (_pveReward != null && _pveReward.store_item_ids.Count > 0)
            {
                MissionRewardDialog.Create(_pveReward, ShowDropsIfNeeded);
            }
            else
            {
                ShowDropsIfNeeded();
            }            
        }

        void ShowDropsIfNeeded()
        {
            if (_droppedItems != null && _droppedItems.Count > 0)
            {
                DropDialog.Create(_droppedItems, true, Strings.GetString("LID_DROP_TITLE"), ShowWeaponPartsDropIfNeeded);
            }
            else
            {
                ShowWeaponPartsDropIfNeeded();
            }
        }

        void ShowWeaponPartsDropIfNeeded()
        {
            // Each pass takes the first remaining part and removes it, then reopens this method as
            // the dialog's close callback. With two parts, the first dialog gets false and the
            // second gets true; the third pass reaches OnLastDialogClosed.
            if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0)
            {
                // count tells, whether to show the [DISASSEMBLE] button
                var part = _droppedWeaponParts.First();
                _droppedWeaponParts.Remove(part);
                CraftPartRewardDialog.Create(part, _droppedWeaponParts.Count == 0, ShowWeaponPartsDropIfNeeded);
            }
            else
            {
                OnLastDialogClosed();
            }
        }

        void OnLastDialogClosed()
        {
            // The wait overlay stays up until the queued network operations are flushed, and
            // everything else happens in the flush callback.
            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
                {
                    // The analytics clear runs when a video offer was available but the player did
                    // not start it.
                    if(_offer != null && !_isCVAWatchStarted)
                        Env.gameAnalytics.Clear_CVA_AD();

                    DialogWait.HideModal();
                    // The dialog is destroyed before the continuation runs, and the stinger is
                    // stopped only after both.
                    Destroy();
                    LangUtils.InvokeEvent(_onNextTapped);

                    if (_sound != null)
                    {
                        _sound.Stop();
                        _sound.Dispose();
                        _sound = null;
                    }
                });
        }

        public void OnRestartTapped()
        {
        }
    }
}
