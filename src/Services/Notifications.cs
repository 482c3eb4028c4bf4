/*
 * Schedules and clears local device notifications around app pauses, and keeps the player's
 * notification opt-in in PlayerPrefs. Startup and resume clear every scheduled and shown
 * notification. Pausing with a loaded play state clears them and schedules a new set, so only one
 * set is pending while the app is in the background. The set is built from the live game state:
 * soonest upgrade completion per category, supply collector fill, energy refill, timer-locked
 * missions, and fixed re-engagement reminders.
 */
using UnityEngine;
using System;

using Zenmetor;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using WatchdogItem = Zenmetor.ContractKiller3.Game.Server.WatchdogItem;

namespace Services
{
    public class Notifications : Service
    {
        public Notifications(){}

        public override void StartUp()
        {
            base.StartUp();

            // The wrapper is initialised before its Instance is used by the clear call below.
            ANM_Wrapper.Init();
            ClearAllDeviceLocalNotifications();
        }

        public override void OnApplicationPause (bool pause)
        {
            base.OnApplicationPause(pause);

            if(pause)
            {
                if(Env.flags.Has(EnvFlags.PlayStateLoaded))
                {
                    // Clearing first stops repeated pauses from stacking duplicate schedules.
                    ClearAllDeviceLocalNotifications();
                    CreateAllLocalDeviceNotifications();
                }
            }
            else
            {
                ClearAllDeviceLocalNotifications();
            }
        }

        const string NOTIFICATIONS_PREFS_KEY = "notifications_enabled";

        public string pushToken
        {
            get { return "Not assigned"; }
        }

        /// <summary>
        /// Stored as 0 or 1 and read as enabled when greater than zero, so a missing key means
        /// disabled.
        /// </summary>
        public bool anyNotificationsEnabled
        {
            get 
            {
                return PlayerPrefs.GetInt(NOTIFICATIONS_PREFS_KEY, 0) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(NOTIFICATIONS_PREFS_KEY, value ? 1 : 0);
                // Turning it on also sets the game-settings flag that localNotificationsEnabled
                // checks, then schedules straight away. Turning it off only writes the pref.
                if(value)
                {
                    Env.play.rules.gameState.gameSettingsData.NotificationsEnabled = true;
                    Env.play.SetGameSettings(Env.play.rules.gameState.gameSettingsData);

                    Env.playhaven.InitPushNotifications();
                    CreateAllLocalDeviceNotifications();
                }
            }
        }

        /// <summary>
        /// True only when both the device pref and the game-settings flag are on.
        /// </summary>
        public bool localNotificationsEnabled
        {
            get
            {
                return anyNotificationsEnabled && Env.play.rules.gameState.gameSettingsData.NotificationsEnabled;
            }
        }

        public bool pushNotificationsEnabled
        {
            get
            {
                return anyNotificationsEnabled;
            }
        }

        /// <summary>
        /// Does nothing unless local notifications are enabled. Every delay is relative to the
        /// current server time.
        /// </summary>
        private void CreateAllLocalDeviceNotifications()
        {
            if(!localNotificationsEnabled)
                return;

            DateTime nonOptimizedTime = Env.serverTime.UtcNow;
            IReference reference = Env.play.reference;
            string[] upgradeIds = Env.play.GetUpgradesStartedWithTimer();
            
            if(upgradeIds != null && upgradeIds.Length > 0)
            {
                // A value of -1 means no upgrade of that kind has been found yet. Each category
                // keeps the smallest remaining time, so it gets at most one notification, for the
                // upgrade that finishes first.
                float timeSpanWeaponUpgrade = -1f;
                float timeSpanBaseUpgrade = -1f;

                for(int i = 0 ; i < upgradeIds.Length ; ++i)
                {
                    string upgradeId = upgradeIds[i];
                    if(!string.IsNullOrEmpty(upgradeId))
                    {
                        StoreItemRef upgradeRef = Env.play.reference.Find<StoreItemRef>(upgradeId);
                        if(upgradeRef != null)
                        {
                            WatchdogItem watchdogItem = Env.watchdog.GetItem(upgradeRef.id);
                            if(watchdogItem != null)
                            {
                                float timeSpan = Env.watchdog.GetSecondsToEndWatchdog(watchdogItem.Id);

                                UpgradeRef upgradeItemRef = Env.play.reference.Find<UpgradeRef>(upgradeRef.Get_item_id());
                                if(upgradeItemRef != null)
                                {
                                    if(upgradeItemRef is WeaponUpgradeRef && (timeSpanWeaponUpgrade < 0f || timeSpanWeaponUpgrade > timeSpan))
                                    {
                                        timeSpanWeaponUpgrade = timeSpan;
                                    }

                                    if(upgradeItemRef is BaseUpgradeRef && (timeSpanBaseUpgrade < 0f || timeSpanBaseUpgrade > timeSpan))
                                    {
                                        timeSpanBaseUpgrade = timeSpan;
                                    }
                                }
                            }
                        }
                    }
                }

                // Only a positive time is scheduled, which drops both the -1 sentinel and upgrades
                // that have already finished. The seconds are truncated to an int.
                if(timeSpanWeaponUpgrade > 0f)
                {
                    CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOUR_WEAPON_UPGRADE_HAS_COMPLETED!"), new TimeSpan(0, 0, (int)timeSpanWeaponUpgrade));
                }

                if(timeSpanBaseUpgrade > 0f)
                {
                    CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOUR_BASE_HAS_BEEN_UPGRADED_SUCCESSFULLY!"), new TimeSpan(0, 0, (int)timeSpanBaseUpgrade));
                }
            }

            if(!Env.supplyCollector.full)
            {
                BaseDescriptor basedescr = Env.play.GetEquippedBaseDescriptor();
                // Remaining capacity divided by the per-second generation rate. For example,
                // supplyPercent 0.25 with supply_cap 400 leaves 300. At 3600 per hour that is 1
                // per second, so the delay is 300 seconds.
                float supplyUntilFull = ( 1.0f - Env.supplyCollector.supplyPercent ) * basedescr.supply_cap;

                int secondsBeforeCollectoFull = (int)( supplyUntilFull / ( basedescr.tc_generation_per_hour / ( 60f * 60f ) ) );

                CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_3C_SUPPLY_IS_FULL"), new TimeSpan(0, 0, secondsBeforeCollectoFull));
            }

            if(!Env.energy.Full)
            {
                int energyBarsMax       = RefUtils.GetInt(reference, "energy_max_bars");
                int energyBarRestTime   = RefUtils.GetInt(reference, "energy_restore_time");

                // Time left on the bar being restored, plus a full restore time for each further
                // missing bar. For example, max 5, 2 bars, 120 seconds left and a restore time of
                // 600 gives 120 + 2 * 600 = 1320 seconds.
                int secondsUntilEnergyFull = Env.energy.SecondsBeforeRestoring;
                if(energyBarsMax - Env.play.rules.gameState.PlayerData.EnergyBars > 1)
                    secondsUntilEnergyFull += (energyBarsMax - Env.play.rules.gameState.PlayerData.EnergyBars - 1) * energyBarRestTime;

                CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_ENERGY_IS_FULL"), new TimeSpan(0, 0, secondsUntilEnergyFull));
            }

            // Each visible, shown mission that is locked by its timer gets its own notification at
            // its reset time, so several can fire with the same text.
            var missions = Env.play.reference.GetAll<MissionRef>().FindAll(m => !m.hidden);
            if(missions.Count > 0)
            {
                for(int i = 0 ; i < missions.Count ; ++i)
                {
                    if(Env.play.IsMissionShown(missions[i].id))
                    {
                        if(Env.play.rules.IsMissionLockedByTimer(missions[i].id, nonOptimizedTime))
                        {
                            int secondsUntilMissionShows = (int)(Env.play.GetTimeWhenMissionResets(missions[i]) - nonOptimizedTime ).TotalSeconds;

                            CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_NEW_CONTRACTS_ARE_AVAILABLE"), new TimeSpan(0, 0, secondsUntilMissionShows));
                        }
                    }
                }
            }

            // Re-engagement reminders at 3, 7, 14 and 21 days are scheduled on every pause,
            // whatever the game state.
            CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_STREETS_ARE_UNSAFE"), new TimeSpan(3, 0, 0, 0));
            CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOU_HAVE_MISSIONS"), new TimeSpan(7, 0, 0, 0));
            CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_HELP_US"), new TimeSpan(14, 0, 0, 0));
            CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_WHERE_DID_YOU_GO"), new TimeSpan(21, 0, 0, 0));

            RegisterAllCreatedLocalDeviceNotification();
        }

        void CreateLocalDeviceNotification(string message, TimeSpan span)
        {
                // Rounds the span to whole seconds from now and passes no extra data.
                ANM_Wrapper.Instance.SendNotificationSecsFromNow( System.Convert.ToInt32( span.TotalSeconds ), message, null );
        }

        void RegisterAllCreatedLocalDeviceNotification()
        {
        }

        public void ClearAllDeviceLocalNotifications()
        {
            ANM_Wrapper.Instance.ClearScheduled();
            ANM_Wrapper.Instance.ClearActive();
        }

        public void ClearNotificationsCount()
        {
            if(!anyNotificationsEnabled)
                return;
        }

        /// <summary>
        /// If the player has not opted in, this enables notifications through the setter, which
        /// also schedules them. Setting the game-settings flag again here repeats what the setter
        /// already did.
        /// </summary>
        public void TryShowEnableAnyNotificationsPopup()
        {
            if(anyNotificationsEnabled)
                return;

            anyNotificationsEnabled = true;
            Env.play.rules.gameState.gameSettingsData.NotificationsEnabled = true;
        }
    }
}
