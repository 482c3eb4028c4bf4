/*
 * Counts down expiry times for watchdog items held in the game state. UpdateWatchers rebuilds the
 * countdown table from server items against a given current time, and AddWatcher stores one item's
 * remaining seconds. Update subtracts the real time since the last sync from each countdown and
 * drops entries whose item left the game state. For entries that reach zero it removes the item
 * from the state, finishes it through Env.play and sends MessageWatchdogItemExpired.
 */
namespace Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenmetor.ContractKiller3;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using UnityEngine;

    public class Watchdog : Service
    {
        public class Logger : LoggerSingleton<Watchdog.Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.Watchdog");
            }
        }

        private float _lastSyncTime;
        private Dictionary<string, float> _watchers = new Dictionary<string, float>();
        private DoRarely _timerDoRarely = new DoRarely();

        public Watchdog()
        {
        }

        public WatchdogItem GetItemOfType(Type itemType)
        {
            foreach (WatchdogItem wdItem in Env.play.rules.gameState.WatchdogItems)
            {
                var entRef = Env.play.reference.Get<EntityRef>(wdItem.Id);
                // Compares the exact runtime type of the reference, so a subclass of itemType does
                // not match; the first match in state order wins.
                if (entRef.GetType() == itemType)
                    return wdItem;
            }

            return null;
        }

        public WatchdogItem GetItem(string id)
        {
            var item = Env.play.rules.gameState.WatchdogItems.Find(w => w.Id == id);
            return item;
        }

        public void UpdateWatchers(List<Zenmetor.ContractKiller3.Game.Server.WatchdogItem> items,
                                          DateTime now)
        {
            _watchers.Clear();

            foreach (var item in items)
            {
                AddWatcher(item, now);
            }

            // The sync point is real time since startup, so later countdown steps follow RealTime
            // rather than the server clock.
            _lastSyncTime = Env.realTime.SinceStartup;
        }

        public void AddWatcher(Zenmetor.ContractKiller3.Game.Server.WatchdogItem item,
                               DateTime now)
        {
            // Example: expiration 10:05:00 with now 10:04:30 stores 30 seconds. An expiration
            // already past stores a negative value, which is removed at the next countdown step.
            _watchers[item.Id] = (float)(item.ExpirationTime - now).TotalSeconds;
        }

        public float GetSecondsToEndWatchdog( string itemId )
        {
            if(_watchers.ContainsKey(itemId))
                return _watchers[itemId];

            // Ids without a watcher report 0 seconds.
            return 0;
        }

        public override void StartUp()
        {
            base.StartUp();
        }

        public override void ShutDown()
        {
            base.ShutDown();
        }

        public override void Update()
        {
            base.Update();

            // Countdowns change only when DoEvery(1.0f) returns true. The amount subtracted is
            // measured from _lastSyncTime, so time between passes is not lost.
            bool canDo = _timerDoRarely.DoEvery( 1.0f );
            if (canDo)
            {
                float realTimeNow = Env.realTime.SinceStartup;
                // Looping over a copy of the keys lets entries be removed from the dictionary
                // inside the loop.
                List<string> watchers = _watchers.Keys.ToList();
                for (var i = 0; i < watchers.Count; ++i)
                {
                    var watcherItem = watchers[i];

                    var watchdogItem = Env.play.rules.gameState.WatchdogItems.Find(wd => wd.Id == watchers[i]);
                    if (watchdogItem != null)
                    {
                        // Example: 30 s left, last sync at 100.0 and now at 101.0 leaves 29 s.
                        _watchers[watcherItem] -= realTimeNow - _lastSyncTime;

                        if (_watchers[watcherItem] <= 0)
                        {
                            Remove(watcherItem);
                        }
                    }
                    else
                    {
                        // Entries whose item has left the game state are dropped quietly, with no
                        // expiry message.
                        _watchers.Remove(watcherItem);
                    }
                }

                _lastSyncTime = realTimeNow;
            }
        }

        private void Remove(string itemId)
        {
            Logger.Info( "Remove: Removing item: {0}", itemId );
            var item = Env.play.rules.gameState.WatchdogItems.Find(wd => wd.Id == itemId);

            // The entry leaves the table and the game state before FinishWatchdogForItem runs and
            // before listeners get the expiry message.
            _watchers.Remove(itemId);
            Env.play.rules.gameState.WatchdogItems.Remove(item);
            Env.play.FinishWatchdogForItem(item);

            GameMessenger.Get<MessageWatchdogItemExpired>().Send(item.Id);
        }
    }
}
