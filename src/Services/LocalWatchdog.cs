/*
 * Keeps a list of ids, each with a UTC expiration time. Once a second Update drops every item
 * whose time has passed, logs it and sends MessageLocalWatchdogItemExpired with its id.
 * AddWatchdogItem does not check Contains, so the same id can be added twice and each copy expires
 * on its own.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class LocalWatchdog : Service
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.LocalWatchdog");
            }
        }

        List<WatchdogItem> _watchdogItems = new List<WatchdogItem>();
        DoRarely _timerDoRarely = new DoRarely();

        public bool Contains(string itemId)
        {
            return _watchdogItems.Find(i => i.Id == itemId) != null;
        }

        public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
        {
            // SpecifyKind only relabels the value without converting it, so a local time passed in
            // is read as if it were UTC.
            expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);
            _watchdogItems.Add(new WatchdogItem() { Id = itemId, ExpirationTime = expirationTimeUtc });
        }

        /// <summary>
        /// Matches the exact runtime type of each item's reference entity, so subclasses do not
        /// match. The first match in insertion order is returned.
        /// </summary>
        public WatchdogItem GetItemOfType(Type itemType)
        {
            foreach (WatchdogItem item in _watchdogItems)
            {
                EntityRef itemRef = Env.play.reference.Get<EntityRef>(item.Id);
                if (itemRef.GetType() == itemType)
                    return item;
            }
            return null;
        }

        public WatchdogItem GetItem(string id)
        {
            WatchdogItem item = _watchdogItems.Find(w => w.Id == id);
            return item;
        }

        public override void Update()
        {
            base.Update();

            if (_timerDoRarely.DoEvery(1f))
            {
                // check expiration time of all items
                for (int i = _watchdogItems.Count - 1; i >= 0; --i)
                {
                    WatchdogItem item = _watchdogItems[i];
                    // Strictly greater: an item is still present at its exact expiration time and
                    // is removed on a later tick.
                    if (Env.serverTime.UtcNow > item.ExpirationTime)
                    {
                        // item expired, remove it
                        Remove(item);
                    }
                }
            }
        }

        void Remove(WatchdogItem item)
        {
            LocalWatchdog.Logger.Info("Remove: Removing item: {0}", item);
            _watchdogItems.Remove(item);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Send(item.Id);
        }
    }
}
