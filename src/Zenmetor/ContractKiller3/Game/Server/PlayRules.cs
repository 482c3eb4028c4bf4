/*
 * Applies the game's rules to one player's GameState, with all tuning data read through the
 * IReference lookups (levels, store items, prices, conversions, missions, events, offers). Store
 * purchases are checked by the CanBeBought overloads and granted through AddStoreItemGeneric,
 * which picks a handler by the entity's runtime type. Mission and duel results feed GiveReward,
 * which credits currency, VP and experience; AddExperience can in turn call GiveReward for every
 * level crossed, so these two methods can call each other. Time never comes from a clock here:
 * every time-dependent method takes the current time as an argument, and the only randomness is
 * the drop roll in GenerateDrop. State changes are reported to the IPlayRulesCallbackReceiver and
 * to Env.gameAnalytics, and the PlayRulesVIPEvent, PlayRulesTutorial and PlayRulesAchievements
 * helpers get this instance to do their part.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


using Zenmetor.ContractKiller3.Model;
using Analytics;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Holds one mutable gameState plus the read-only reference. Nothing here locks, so callers
    /// must not use one instance from several threads at once.
    /// </summary>
    public class PlayRules
    {
        /// <summary>
        /// Named logger for mission, duel and reward messages, called as
        /// LoggerSingleton&lt;Logger&gt;.Info.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.PlayRules");
            }
        }

        /// <summary>
        /// Gets notified of equips, added weapons and countables, currency balance changes and new
        /// watchdog timers, so outside state can stay in step with gameState.
        /// </summary>
        private IPlayRulesCallbackReceiver _callbackReceiver;

        /// <summary>
        /// Every rule reads and writes this object. AssignGameState replaces it, and so does the
        /// deleteSave cheat, which does not go through AssignGameState.
        /// </summary>
        public GameState gameState { get; private set; }
        public IReference reference { get; private set; }

        /// <summary>
        /// Uses AssignGameState rather than assigning the field, so a new instance and a later
        /// reassignment run the same code.
        /// </summary>
        public PlayRules(IReference iReference, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
        {
            reference = iReference;
            _callbackReceiver = callbackReceiver;
            AssignGameState(gameState);
        }

        /// <summary>
        /// These read the inventory on every call. GetLackOfCurrency and CanRefillEnergy compare
        /// prices against them.
        /// </summary>
        public int SoftCurrency
        {
            get { return gameState.Inventory.SoftCurrency; }
        }
        public int HardCurrency
        {
            get { return gameState.Inventory.HardCurrency; }
        }
        public int ThirdCurrency
        {
            get { return gameState.Inventory.ThirdCurrency; }
        }

        /// <summary>
        /// Reads nickname and nicknameChanged from the incoming state before the assignment. A null
        /// state is stored as is and skips the rest.
        /// </summary>
        public void AssignGameState(GameState state)
        {
            string nickname = null;
            bool nicknameChanged = false;

            if (state != null)
            {
                nickname = state.nickname;
                nicknameChanged = state.nicknameChanged;
            }

            gameState = state;

            // Write-back runs only when the incoming state had a non-null nickname.
            if (nickname != null)
            {
                state.nickname = nickname;
                state.nicknameChanged = nicknameChanged;
            }
        }

        /// <summary>
        /// Counts the purchase and adds the product's default price to RealMoneySpent before
        /// granting the store item. RealMoneySpent is later compared with each bracket's
        /// minSpentMoney in GetLeaderboardBracketForEvent.
        /// </summary>
        public void PurchaseIAP(IAPRef iap)
        {
            float price = iap.Get_default_price();

            LoggerSingleton<AppLogger>.Info("Trying to buy iap: {0} product: {1} price: {2}", iap.id, iap.Get_product_id(), price);

            gameState.PlayerData.IAPsPurchased++;
            gameState.PlayerData.RealMoneySpent += price;
            StoreItemRef storeItem = reference.Get<StoreItemRef>(iap.Get_store_item_id());
            // fromIap true tags any currency credit from this store item with CurrencySource.IAP
            // instead of GAME_STORE.
            AddStoreItemGeneric(storeItem, true);
        }

        #region Player Experience

        /// <summary>
        /// The level is the level_index of the highest level whose experience threshold has been
        /// reached (see GetLevelRef).
        /// </summary>
        public int GetPlayerLevel()
        {
            return this.GetPlayerLevelRef().level_index;
        }

        public PlayerLevelRef GetPlayerLevelRef()
        {
            return GetLevelRef(reference, gameState.PlayerData.Experience);
        }

        public RewardRef GetLevelUpReward(int level)
        {
            return GetLevelUpReward(reference, level);
        }

        /// <summary>
        /// Keeps every level whose threshold is at or below the given experience, then takes the
        /// one with the largest level_index. Example: thresholds 0, 100 and 250 with 180 XP leave 0
        /// and 100 as candidates, so the level at 100 is returned. The lowest threshold must be at
        /// or below any XP the player can have, or the assertion fires.
        /// </summary>
        private static PlayerLevelRef GetLevelRef(IReference reference, int experience)
        {
            var levelRefs = reference.GetAll<PlayerLevelRef>().FindAll(l => l.level_experience <= experience);
            Assertion.Check(levelRefs.Count > 0, "Cannot find PlayerLevelRef for XP {0}!", experience);

            PlayerLevelRef biggestLevelRef = null;
            foreach (var levelRef in levelRefs)
            {
                if (biggestLevelRef == null || levelRef.level_index > biggestLevelRef.level_index)
                    biggestLevelRef = levelRef;
            }
            return biggestLevelRef;
        }

        private static RewardRef GetLevelUpReward(IReference reference, int level)
        {
            return GetPlayerLevelRef(reference, level).level_reward;
        }

        /// <summary>
        /// Exact level_index match; the first match wins, and the result is null when no level has
        /// that index.
        /// </summary>
        public static PlayerLevelRef GetPlayerLevelRef(IReference reference, int level)
        {
            return reference.GetAll<PlayerLevelRef>().Find(lev => lev.level_index == level);
        }

        /// <summary>
        /// Picks the level with the largest experience threshold, not the largest index. On ties
        /// the first one listed is kept.
        /// </summary>
        public PlayerLevelRef GetMaxlevel()
        {
            PlayerLevelRef higgestLevelRef = null; 
            foreach (var levelRef in reference.GetAll<PlayerLevelRef>())
            {
                if (higgestLevelRef == null || levelRef.level_experience > higgestLevelRef.level_experience)
                    higgestLevelRef = levelRef;
            }
            return higgestLevelRef;
        }

        /// <summary>
        /// Adds experience, then hands out the rewards of every level crossed, one level at a time.
        /// Negative amounts (the cheat path allows them) lower XP without taking anything back.
        /// </summary>
        public void AddExperience(int experience, DateTime now)
        {
            // Captured before the XP change, because the loop below starts from the level held
            // before this call.
            int oldPlayerLevel = GetPlayerLevel();

            gameState.PlayerData.Experience += experience;

            var currentLevel = GetPlayerLevel();
            // Once the player already sits at the top level, XP still accumulates but no level-up
            // processing runs.
            if (GetMaxlevel().level_index == oldPlayerLevel)
                return;

            if (currentLevel > oldPlayerLevel)
            {
                // Example: old level 3 and new level 5 run the body for 4 and then 5. A level
                // reward can add XP and call AddExperience again. That nested call starts from the
                // already-raised level, so it only handles levels above currentLevel and no level
                // is rewarded twice.
                for (int nextLevel = oldPlayerLevel + 1; nextLevel <= currentLevel; ++nextLevel)
                { 
                    Env.gameAnalytics.PROG__LEVEL_UP(nextLevel);
                    RewardRef levelUpReward = GetLevelUpReward(nextLevel);
                    if (levelUpReward != null)
                        GiveReward(levelUpReward, now);
                    // Starts any limited-time offer tied to exactly this level.
                    CheckForNewLimitedTimeOffersForLevel(nextLevel, now);
                }
                // A level-up resets the PVP find counter, so GetPvpFindPrice starts again from the
                // first entry of the new level's price list.
                gameState.consecutivePvpFinds = 0;
            }
        }
        #endregion // Player Experience

        public bool CanBeBought(string itemId, CountableItem.Type currency, int price, DateTime currentTime)
        {
            return CanBeBought(itemId, currency, price, false, currentTime);
        }

        /// <summary>
        /// Checks whether a purchase request is valid in this order: chapter lock, item-type
        /// addability, time acceleration or regular price, level lock, and finally balance. It
        /// returns false at the first check that fails.
        /// </summary>
        public bool CanBeBought(string itemId, CountableItem.Type currency, int price, bool allowConversion, DateTime currentTime)
        {
            StoreItemRef item = reference.Get<StoreItemRef>(itemId);

            if (IsStoreItemLockedByChapter(item, currentTime))
                return false;

            // A timed item paid in hard currency is treated as an upgrade whose timer may be
            // skipped.
            bool isUpgrade = (currency == CountableItem.Type.hc && item.Get_timer() > 0);

            // shouldCheckLevel is false here because the level lock is checked per currency
            // further down.
            if (!CanBeBought(item, false))
                return false;

            var purchaisingTimeSeconds = 0;
            // A running watchdog for this store item means a timer is in progress, and only then
            // can the time be bought off.
            var watchDog = GetWatchdogItem(item.id);

            bool canBeTimeAccelerated = isUpgrade && watchDog != null;
            if (canBeTimeAccelerated)
                purchaisingTimeSeconds = GetConvertedHCPrice(CountableItem.Type.time, (int)(watchDog.ExpirationTime - currentTime).TotalSeconds);

            var playerLevel = this.GetPlayerLevel();
            if (canBeTimeAccelerated)
            {
                // A non-positive cost means there is nothing left to accelerate, and the hc level
                // lock still applies.
                if (purchaisingTimeSeconds <= 0 || GetLock(item, currency) > playerLevel)
                    return false;
            }
            else
            {
                if (IsPurchaisingLocked(item, currency, playerLevel))
                    return false;
            }

            if (canBeTimeAccelerated && watchDog != null)
            {
                // When accelerating, the offered price must cover the conversion cost and be
                // positive. Example: remaining time converts to 12 hc, so a request with price 15
                // passes and one with price 10 fails.
                if (purchaisingTimeSeconds > price || price <= 0)
                    return false;
            }
            else
            {
                // For normal purchases the client's price must match the effective price exactly,
                // so a stale price is rejected.
                if (GetPrice(item, currency) != price)
                    return false;
            }

            // && binds tighter than ||, so exactly one of the two balance checks applies, chosen
            // by allowConversion.
            if (allowConversion && !HasEnoughCurrencyWithConversion(currency, price)
                || !allowConversion && !HasEnoughCurrency(currency, price))
                return false;

            return true;
        }

        /// <summary>
        /// Checks ownership and type rules for a store item. The level gate applies only when asked
        /// for, and it fails only when all three currencies are locked.
        /// </summary>
        public bool CanBeBought(StoreItemRef item, bool shouldCheckLevel)
        {
            if (shouldCheckLevel)
            {
                int playerLevel = this.GetPlayerLevel();
                if (IsPurchaisingLocked(item, playerLevel))
                    return false;
            }

            // Can it be bought?
            var itemId = item.Get_item_id();
            // Armor is a single-copy item, so an owned piece cannot be bought again.
            if (gameState.Inventory.HasArmor(itemId))
                return false;

            // Can it be saved?
            if (!CanBeAdded(itemId))
                return false;

            return true;
        }

        /// <summary>
        /// Decides by the entity's runtime type whether one more of it can go into the inventory.
        /// Cases are tried top to bottom, so a CraftPartRef that also implements IAlwaysAddableRef
        /// still goes through the crafting-part rules.
        /// </summary>
        public bool CanBeAdded(string id)
        {
            var itemRef = reference.Find<EntityRef>(id);
            Assertion.Check(itemRef != null);

            switch (itemRef)
            {
                case CraftPartRef craftPartRef: return CanBeAddedCraftingPart(craftPartRef);
                case IAlwaysAddableRef _: return true;
                case WeaponRef _: return gameState.Inventory.CanWeaponBeAdded(id);
                case BaseUnitSetRef _: return gameState.Inventory.CanBaseUnitSetBeAdded(id);
                case UpgradeRef _: return IsUpgradeAvailable(id);
                case EarlyUnlockItemRef _: return gameState.Inventory.CanBeEarlyUnlockItemAdded(id);
                case PVPEventLeagueRef _: return true;

                // An entity type with no rule asserts and is treated as not addable.
                default:
                {
                    Assertion.Fail();
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// An item is chapter-locked only when it names a chapter, that chapter exists, and a paid
        /// early unlock for it is currently on offer. An empty chapter id or an unknown chapter
        /// never locks.
        /// </summary>
        public bool IsStoreItemLockedByChapter(StoreItemRef item, DateTime now)
        {
            if (string.IsNullOrEmpty(item.Get_locked_by_chapter()))
                return false;

            ChapterRef chapter = reference.Find<ChapterRef>(item.Get_locked_by_chapter());
            if (chapter != null)
                return IsPromoEarlyUnlockActive(now, chapter);

            return false;
        }

        public bool IsPromoEarlyUnlockActive(DateTime now, ChapterRef chapter)
        {
            // Once the chapter has reached its unlock date, or the chapter is a promo, there is no
            // early-unlock window.
            if (chapter.Get_unlock_date_utc() <= now || chapter.Get_promo()) return false;

            var earlyUnlockItems = reference.GetAll<EarlyUnlockItemRef>();
            // Only the first early-unlock item for the chapter is considered. Owning it ends the
            // lock.
            var itemByThisChapter = earlyUnlockItems.Find(i => string.Equals(i.chapter_id, chapter.id));
            return itemByThisChapter != null && !gameState.Inventory.HasItem(itemByThisChapter.id);
        }

        /// <summary>
        /// True only when every currency is locked, so an item stays purchasable if any one of sc,
        /// hc or tc has a positive price and a level requirement already met.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item, int playerLevel)
        {
            return IsPurchaisingLocked(item, CountableItem.Type.sc, playerLevel)
                && IsPurchaisingLocked(item, CountableItem.Type.hc, playerLevel)
                && IsPurchaisingLocked(item, CountableItem.Type.tc, playerLevel);
        }

        /// <summary>
        /// A price of zero or less means the item is not sold for that currency. Example: price_SC
        /// 500 with level_lock_SC 10 is locked at level 8 and open at level 10.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item, CountableItem.Type currency, int playerLevel)
        {
            return GetPrice(item, currency) <= 0 || GetLock(item, currency) > playerLevel;
        }

        /// <summary>
        /// The shortfall is clamped at zero, so any balance at or above the price passes.
        /// </summary>
        public bool HasEnoughCurrency(CountableItem.Type currency, int price)
        {
            return GetLackOfCurrency(currency, price) <= 0;
        }

        /// <summary>
        /// Conversion only has to cover the missing part. Example: price 1000 sc with 700 owned
        /// gives a lack of 300 sc, and the hc price of those 300 must be affordable.
        /// </summary>
        public bool HasEnoughCurrencyWithConversion(CountableItem.Type currency, int price)
        {
            if (HasEnoughCurrency(currency, price))
                return true;

            var lack = GetLackOfCurrency(currency, price);
            return CanConvertCurrency(currency, lack);
        }

        /// <summary>
        /// Conversion needs a conversion curve from this currency to hc; without one the shortfall
        /// cannot be covered and the result is false.
        /// </summary>
        public bool CanConvertCurrency(CountableItem.Type currency, int amount)
        {
            if (IsConversionToHCAvailable(currency, amount))
            {
                var hcPrice = GetConvertedHCPrice(currency, amount);
                return HasEnoughCurrency(CountableItem.Type.hc, hcPrice);
            }
            return false;
        }

        public bool IsConversionToHCAvailable(CountableItem.Type currency, int amount)
        {
            // The cast goes by underlying numeric value, so CountableItem.Type and
            // ConversionRef.Type must number their currencies the same way.
            return IsConvertionAvailable((ConversionRef.Type)currency, ConversionRef.Type.hc, amount);
        }

        public int GetConvertedHCPrice(CountableItem.Type currency, int amount)
        {
            return GetConvertedValue((ConversionRef.Type)currency, ConversionRef.Type.hc, amount);
        }

        /// <summary>
        /// Returns how much is missing to pay price in the given currency, never negative. Example:
        /// 300 soft currency owned and price 500 give 200. An unsupported currency type asserts and
        /// returns 0.
        /// </summary>
        public int GetLackOfCurrency(CountableItem.Type currency, int price)
        {
            int lack = 0;
            switch (currency)
            {
                case CountableItem.Type.sc:
                    lack = price - SoftCurrency;
                    break;
                case CountableItem.Type.hc:
                    lack = price - HardCurrency;
                    break;
                case CountableItem.Type.tc:
                    lack = price - ThirdCurrency;
                    break;
                default:
                    Assertion.Fail("Unacceptable currency");
                    return 0;
            }

            return lack > 0 ? lack : 0;
        }
        
        /// <summary>
        /// Chooses the PVP bracket for an event from the player's VP, real money spent and event
        /// AP, and asserts that at least one bracket qualifies.
        /// </summary>
        public PVPEventBracketRef GetLeaderboardBracketForEvent(string event_id)
        {
            var brackets = reference.GetAll<PVPEventBracketRef>();
            var filteredBrackets = brackets.FindAll((p) => string.Equals(p.specialEventID, event_id));
            var eventIndependentBrackets = brackets.FindAll((p) => string.IsNullOrEmpty(p.specialEventID));
            // Brackets tied to this event replace the general ones completely. The general list is
            // used only when the event has no brackets of its own.
            var actualBrackets = filteredBrackets.Count > 0 ? filteredBrackets : eventIndependentBrackets;
            // auxiliary list is needed to store refs, that suit current conditions
            var auxiliaryList = new List<PVPEventBracketRef>();

            foreach (var bracket in actualBrackets)
            {
                // current PVP win points should be bigger than needed for current bracket
                if (bracket.minVP > gameState.pvpWinPoints || bracket.minSpentMoney > gameState.PlayerData.RealMoneySpent)
                    continue;

                // Brackets with no AP requirement qualify on VP and money alone.
                if (bracket.minAPInParentEvent <= 0)
                {
                    // there is no parent event or no constraint on parent event AP
                    auxiliaryList.Add(bracket);
                    continue;
                }

                // check which parent event name to use, if two candidates
                var isLastFinishedWasCurrent = !string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName)
                    && string.Equals(gameState.PlayerData.CurrentEventName, bracket.parentEventID);
                // A bracket with an AP requirement applies only when its parent event is the
                // current event or the last finished one. The current event's live AP takes
                // priority over the stored AP of the last finished one.
                if (isLastFinishedWasCurrent == false
                    && !string.Equals(gameState.PlayerData.LastFinishedEventName, bracket.parentEventID))
                {
                    // current and last finished events' ids does not suit - skip this ref 
                    continue;
                }

                // player AP in event should be bigger than needed for current bracket
                var AP = isLastFinishedWasCurrent
                    ? gameState.AP
                    : gameState.PlayerData.APInLastFinishedEvent;

                // A bracket qualifies at AP equal to its minimum.
                if (bracket.minAPInParentEvent <= AP)
                    auxiliaryList.Add(bracket);
            }
            // The format arguments give a failed lookup enough state to reproduce it.
            Assertion.Check(auxiliaryList.Count > 0, "Cannot find PVPEventBracketRef for vp {0} money {1}! CurrentEvent {2} with ap = {3}. LastEvent {4} with ap = {5}",
                gameState.pvpWinPoints, gameState.PlayerData.RealMoneySpent, gameState.PlayerData.CurrentEventName, gameState.AP,
                gameState.PlayerData.LastFinishedEventName, gameState.PlayerData.APInLastFinishedEvent);

            PVPEventBracketRef biggestBracketRef = null;
            // Highest minAPInParentEvent wins, then highest minSpentMoney, then highest minVP; on
            // a full tie the first bracket stays.
            foreach (var bracketRef in auxiliaryList)
            {
                // sort by 3 params, with priority AP->RealMoney->VP
                if (biggestBracketRef == null || bracketRef.minAPInParentEvent > biggestBracketRef.minAPInParentEvent
                    || bracketRef.minAPInParentEvent == biggestBracketRef.minAPInParentEvent && bracketRef.minSpentMoney > biggestBracketRef.minSpentMoney
                    || bracketRef.minAPInParentEvent == biggestBracketRef.minAPInParentEvent && bracketRef.minSpentMoney == biggestBracketRef.minSpentMoney && bracketRef.minVP > biggestBracketRef.minVP)
                    biggestBracketRef = bracketRef;
            }
            return biggestBracketRef;
        }

        /// <summary>
        /// For a bracket event, returns -1 unless value reaches the configured qualification score;
        /// otherwise returns entryValueRank unchanged. An unknown event id also passes the rank
        /// through.
        /// </summary>
        public long CheckForRewards(long value, long entryValueRank, string eventId)
        {
            PVPEventRef eventRef = reference.Find<PVPEventRef>(eventId);
            // if an event is bracket, you should make enough PVP points in the bracket event to access leaderboard
            if (eventRef != null && eventRef.eventType == PVPEventRef.EventType.PVPBracketEvent )
            {
                int minPVPForBracketEvent = RefUtils.GetInt(reference, "qualification_pvp_bracketed_event_points");

                if (value < minPVPForBracketEvent)
                    return -1;
            }

            return entryValueRank;
        }

        public int GetPrice(StoreItemRef item, CountableItem.Type currency)
        {
            // A positive sale price overrides the regular one. Example: new_price_HC 0 with
            // price_HC 50 gives 50, and new_price_HC 30 gives 30.
            var price = GetNewPrice(item, currency);
            if (price > 0)
                return price;
            return GetRegularPrice(item, currency);
        }

        /// <summary>
        /// An unsupported currency asserts and returns int.MaxValue, which GetPrice then treats as
        /// a positive price.
        /// </summary>
        public int GetNewPrice(StoreItemRef item, CountableItem.Type currency)
        {
            switch (currency)
            {
                case CountableItem.Type.sc:
                    return item.Get_new_price_SC();
                case CountableItem.Type.hc:
                    return item.Get_new_price_HC();
                case CountableItem.Type.tc:
                    return item.Get_new_price_TC();
                default:
                    Assertion.Fail("Unacceptable currency");
                    return int.MaxValue;
            }
        }

        public int GetRegularPrice(StoreItemRef item, CountableItem.Type currency)
        {
            switch (currency)
            {
                case CountableItem.Type.sc:
                    return item.Get_price_SC();
                case CountableItem.Type.hc:
                    return item.Get_price_HC();
                case CountableItem.Type.tc:
                    return item.Get_price_TC();
                default:
                    Assertion.Fail("Unacceptable currency");
                    return int.MaxValue;
            }
        }

        /// <summary>
        /// Minimum player level needed to buy the item with this currency. An unsupported currency
        /// asserts and returns 0.
        /// </summary>
        public int GetLock(StoreItemRef item, CountableItem.Type currency)
        {
            switch (currency)
            {
                case CountableItem.Type.sc:
                    return item.Get_level_lock_SC();
                case CountableItem.Type.hc:
                    return item.Get_level_lock_HC();
                case CountableItem.Type.tc:
                    return item.Get_level_lock_TC();
                default:
                    Assertion.Fail("Unacceptable currency");
                    return 0;
            }
        }

        /// <summary>
        /// Grants with analytics enabled and without the IAP tag; the effect is the same as
        /// AddStoreItemGeneric(storeItem, false).
        /// </summary>
        public void RewardItem(StoreItemRef storeItem)
        {
            AddStoreItemGeneric(storeItem, false, true);
        }
           
        public void AddStoreItemGeneric(StoreItemRef storeItem, bool fromIap)
        {
            AddStoreItemGeneric(storeItem, fromIap, true);
        }

        /// <summary>
        /// Puts the store item's entity into the inventory through the handler matching its runtime
        /// type. Addability is not checked here, so callers check CanBeAdded first where that
        /// matters.
        /// </summary>
        private void AddStoreItemGeneric(StoreItemRef storeItem, bool fromIap, bool withAnalytic)
        {
            var itemRef = reference.Get<EntityRef>(storeItem.Get_item_id());
            switch (itemRef)
            {
                // Specific types come before ICountableRef, so a drone, for example, reaches
                // AddBoughtDrone instead of the generic countable handler.
                case EarlyUnlockItemRef _:
                    AddBoughtEarlyUnlock(storeItem, withAnalytic);
                    break;
                case ArmorRef _:
                    AddBoughtArmor(storeItem, withAnalytic);
                    break;
                case PlayerWeaponRef _:
                    AddBoughtWeapon(storeItem, withAnalytic);
                    break;
                case BaseUnitSetRef _:
                    AddBoughtBaseUnitSet(storeItem, withAnalytic);
                    break;
                case InventoryDroneRef _:
                    AddBoughtDrone(storeItem, withAnalytic);
                    break;
                case ICountableRef _:
                    AddBoughtCountable(storeItem, withAnalytic);
                    break;
                case CurrencyRef _:
                    // The currency type comes from the entity id, and the store item's amount is
                    // credited under the IAP or store source.
                    AddCurrency(storeItem.Get_amount(), CountableItem.fromString(itemRef.id), fromIap ? CurrencySource.IAP : CurrencySource.GAME_STORE, withAnalytic);
                    break;
                // League entries have nothing to put in the inventory, so they are accepted
                // without effect.
                case PVPEventLeagueRef _:
                    break;
                default:
                    Assertion.Fail("I don't know how add item " + itemRef.id + " of class " + itemRef.refClass);
                    break;
            }
        }

        #region Server Data Updaters
        /// <summary>
        /// Stores the send time of the last server request on the game state.
        /// </summary>
        public void SetLastRequestTime(DateTime lastRequestSendingTime)
        {
            gameState.lastRequestTime = lastRequestSendingTime;
        }
        #endregion //Server Data Updaters


        #region Cheats
        /// <summary>
        /// Adds armor directly, without store, price or ownership checks.
        /// </summary>
        public void AddCheatArmor(string id)
        {
            gameState.Inventory.AddArmor(CreateArmorData(id));
        }
        
        /// <summary>
        /// Maps the enum to its string id and reads the same countable count as the string
        /// overload.
        /// </summary>
        public int GetAmount(CountableItem.Type type)
        {
            return GetAmount(CountableItem.id(type));
        }
        public int GetAmount(string id)
        {
            return gameState.Inventory.GetCountableItemCount(id);
        }
        #endregion // Cheats

        //--------------------------------------------------------------------------------------------------
        #region Be careful! This functions can change inventory in unexpected way! Consider to call after actions only!
        public bool SetArmorSufferedDamageAfterMission(float sufferedDamage)
        {
            // Adds mission damage to the equipped armor. A zero amount succeeds without touching
            // anything. Returns false (after an assertion) when no armor is equipped or the total
            // goes past durability.
            if(sufferedDamage == 0)
                return true;

            ArmorData armorData = gameState.Inventory.GetEquippedArmor();
            if(armorData != null)
            {
                // The new total is computed first, to decide between keeping and destroying the
                // armor before any change is made.
                float curSuffersDamage = armorData.SufferedDamage + sufferedDamage;
                ArmorRef armorRef = reference.Find<ArmorRef>(armorData.Id);
                // Armor survives while the total stays strictly below durability.
                if(armorRef.durability > curSuffersDamage)
                {
                    armorData.SufferedDamage += sufferedDamage;
                    return true;
                }
                else if(armorRef.durability == (int)(curSuffersDamage + 0.5f))
                {
                    // Reached when the total, rounded half up, equals durability. Example:
                    // durability 100 with total 100.4 rounds to 100 and the armor is removed; a
                    // total of 101 fails instead.
                    gameState.Inventory.RemoveEquippedArmor();
                    return true;
                }
            }

            Assertion.Fail("WRONG CALCULATE SUFFERED DAMAGE!");
            return false;
        }
        #endregion // Be careful!

        #region Drone custom functionality (BE AWARE OF CALLBACK CONTINUES!)
        /// <summary>
        /// Reports whether the inventory marks this id as equipped.
        /// </summary>
        public bool IsDroneEquipped(string id)
        {
            return gameState.Inventory.IsItemEquipped(id);
        }

        /// <summary>
        /// Empty or null unequips the current drone. An id that is not a drone is ignored without
        /// notice.
        /// </summary>
        public void EquipDrone(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var itemRef = reference.Get<EntityRef>(id);
                if (itemRef is InventoryDroneRef)
                {
                    gameState.Inventory.EquipDrone(itemRef.id);
                    // The receiver gets the drone id on equip and an empty string on unequip.
                    this._callbackReceiver.OnEquipItem(itemRef.id);
                    Env.gameAnalytics.ECO__EQUIP_DRONE(itemRef as InventoryDroneRef);
                }
            }
            else
            {
                gameState.Inventory.UnequipDrone();
                this._callbackReceiver.OnEquipItem(string.Empty);
            }
        }
        #endregion Drone custom functionality

        #region Armor&Weapon custom functionality
        /// <summary>
        /// Equips by entity type. Armor is equipped directly, and weapons and drones go through
        /// their own equip methods, so their rules and notifications apply.
        /// </summary>
        public void EquipItem(string id)
        {
            var itemRef = reference.Get<EntityRef>(id);
 
            if (itemRef is ArmorRef)
            {
                gameState.Inventory.EquipArmor(itemRef.id);
                this._callbackReceiver.OnEquipItem(id);
                return;
            }

            var weaponRef = itemRef as PlayerWeaponRef;
            if (weaponRef != null)
            {
                // EquipWeapon also frees the slot of any weapon of the same type.
                this.EquipWeapon(weaponRef.id);
                return;
            }

            var unitSetRef = itemRef as BaseUnitSetRef;
            if (unitSetRef != null)
            {
                gameState.Inventory.EquipBaseUnitSet(itemRef.id);
                this._callbackReceiver.OnEquipItem(id);
            }

            if (itemRef is InventoryDroneRef)
            {
                this.EquipDrone(itemRef.id);
            }
        }


        /// <summary>
        /// Does nothing unless the id is a drone and is the one equipped.
        /// </summary>
        public void UnequipDrone(string id)
        {
            var itemRef = reference.Get<EntityRef>(id);

            if (itemRef is InventoryDroneRef && this.IsDroneEquipped(id))
            {
                this.EquipDrone(string.Empty);
            }
        }

        /// <summary>
        /// Checks equippability by entity type; any type not listed returns false.
        /// </summary>
        public bool CanItemBeEquipped(string id)
        {
            var itemRef = reference.Get<EntityRef>(id);

            if (itemRef is ArmorRef)
            {
                return gameState.Inventory.CanArmorBeEquipped(itemRef.id);
            }
            if (itemRef is PlayerWeaponRef)
            {
                return gameState.Inventory.CanWeaponBeEquipped(itemRef.id);
            }
            if (itemRef is BaseUnitSetRef)
            {
                return gameState.Inventory.CanBaseUnitSetBeEquipped(itemRef.id);
            }
            if (itemRef is InventoryDroneRef)
            {
                return gameState.Inventory.CanDroneBeEquipped(itemRef.id);
            }

            return false;
        }
        #endregion Armor&Weapon custom functionality

        #region Missions/Duels code  (BE AWARE OF CALLBACK CONTINUES!)

        /// <summary>
        /// Clears a leftover active mission or duel from an earlier session so a new one can start
        /// cleanly.
        /// </summary>
        public void StartGame()
        {
            // Reset all possible Game Data
            if (gameState.ActiveMissionID != null)
            {
                LoggerSingleton<Logger>.Info("ActiveMissionID was set to {0}, resetting...", gameState.ActiveMissionID);
                gameState.ActiveMissionID = null;
            }
            if (gameState.ActiveDuelData != null)
            {
                LoggerSingleton<Logger>.Info("Active duel present, opponentId = {0}, resetting...", gameState.ActiveDuelData.opponentId);
                gameState.ActiveDuelData = null;
            }
        }

        /// <summary>
        /// Applies each set field of a cheat in the fixed order below. deleteSave swaps in a fresh
        /// state partway through, so the steps before it change the discarded state and the steps
        /// after it change the new one.
        /// </summary>
        public void Cheat(Cheat cheat, DateTime now)
        {
            if (cheat.addSC > 0)
            {
                AddCurrency(cheat.addSC, CountableItem.Type.sc, CurrencySource.CHEAT);
            }
            if (cheat.addHC > 0)
            {
                AddCurrency(cheat.addHC, CountableItem.Type.hc, CurrencySource.CHEAT);
            }
            if (cheat.addTC > 0)
            {
                AddCurrency(cheat.addTC, CountableItem.Type.tc, CurrencySource.CHEAT);
            }
            // Any non-zero value goes through AddExperience, so level-up rewards fire for positive
            // values.
            if (cheat.addExp != 0)
            {
                AddExperience(cheat.addExp, now);
            }
            if (cheat.setAP > 0)
            {
                gameState.AP = cheat.setAP;
            }
            if (cheat.addTCSupply > 0)
            {
                // Supply stays capped at the base's supply_cap.
                gameState.PlayerData.SupplyCount = Math.Min(gameState.PlayerData.SupplyCount + cheat.addTCSupply, (int)GetInitBaseParameter(BaseUpgradeRef.Type.supply_cap));
            }
            if (cheat.setPvpWinPoints > 0)
            {
                // Bracket points move with an increase in VP but are reset by a decrease. Example:
                // VP 100 set to 150 adds 50 bracket points; set to 80 zeroes them.
                var bracketEventPointsDelta = cheat.setPvpWinPoints - gameState.pvpWinPoints;
                gameState.pvpWinPoints = cheat.setPvpWinPoints;
                if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventName))
                    gameState.bracketEventPoints = bracketEventPointsDelta > 0 ? gameState.bracketEventPoints + bracketEventPointsDelta : 0;
            }
            if (!string.IsNullOrEmpty(cheat.purchaseIAP)) 
            {
                IAPRef iap = reference.Get<IAPRef>(cheat.purchaseIAP);
                PurchaseIAP(iap);
            }
            if (!string.IsNullOrEmpty(cheat.addCountableItem))
            {
                // Only countable entities are accepted, and exactly one unit is added.
                if (reference.Find<EntityRef>(cheat.addCountableItem) is ICountableRef)
                    AddCountable(cheat.addCountableItem, 1);
            }
            if (cheat.deleteSave)
            {
                gameState = GameStateFactory.CreateInitial(reference);
            }
            if (cheat.clearEnergy)
            {
                ClearEnergy(now);
            }
            if (cheat.clearCurrency)
            {
                gameState.Inventory.ClearCurrency();
            }
            // Resetting takes priority over setting a lose streak.
            if (cheat.resetLoseStreak)
            {
                gameState.LoseCount = 0;
            }
            else if (cheat.setLoseStreak > 0)
            {
                gameState.LoseCount = cheat.setLoseStreak;
            }
            if (!string.IsNullOrEmpty(cheat.finishMission))
            {
                // Uses the private FinishMission with an explicit id, so the win reward and drop
                // are applied and ActiveMissionID is left untouched.
                var rewardRef = GetRewardsForMission(reference.Get<MissionRef>(cheat.finishMission), true);
                string rewardId = rewardRef.id;
                FinishMission(true, false, now, cheat.finishMission, rewardId, GetDropForMission(true, cheat.finishMission));
            }
            if (cheat.resetConsumables)
            {
                gameState.Inventory.ClearCountable();
            }
            if (cheat.resetUpgrades)
            {
                RemoveAllUpgrades();
            }
            if (cheat.prepareDroneTutorial)
            {
                PrepareDroneTutorial();
            }
        }

        #region Mission code

        /// <summary>
        /// Walled-garden bot missions count as PVP, so they cost one energy unless PVP is free in
        /// the tutorial, and they reset the PVP find counter.
        /// </summary>
        public void StartMission(string missionID, DateTime startTime)
        {   
            if (reference.Find<PVPWalledGardenBotRef>(missionID) != null)
            {
                if (!gameState.TutorialData.PVPIsFree())
                    ConsumeOneEnergy(startTime);
                gameState.consecutivePvpFinds = 0;
            }

            LoggerSingleton<Logger>.Info("Mission {0} started", missionID);
            // GetCVAOffer and the public FinishMission read ActiveMissionID; LastPlayedMissionID
            // is kept for the double-reward offer check.
            gameState.ActiveMissionID = missionID;
            gameState.LastPlayedMissionID = missionID;
        }

        /// <summary>
        /// Counts owned upgrades that target itemId; an item the player does not own gives 0.
        /// </summary>
        public int GetUpgradesNumber(string itemId)
        {
            if (!gameState.Inventory.HasItem(itemId))
                return 0;

            int number=0;
            var allUpgrades = gameState.Inventory.GetAllUpgrades();
            foreach (var upgradeId in allUpgrades)
            {
                var refData = reference.Get<UpgradeRef>(upgradeId);
                if (refData.upgradable_item_id == itemId)
                    number++;
            }
            return number;
        }

        /// <summary>
        /// Available means not yet completed, or a repeatable set's current mission whose timer has
        /// run out. Requirements must be met and the mission must not be locked by the tree or by
        /// an obsoleting mission.
        /// </summary>
        private bool IsMissionAvailable(string id, DateTime utcNow)
        {
            return (!IsMissionCompleted(id) ||
                        (IsMissionCurrentMissionInSet(id) && !IsMissionLockedByTimer(id, utcNow)))
                    && IsMissionRequirementsMet(id)
                    && !IsMissionLocked(id);
        }

        public bool IsMissionLockedByTimer(string id, DateTime utcNow)
        {
            return IsMissionLockedByTimer(id, utcNow, gameState.PlayerData.CompletedMissions_02);
        }

        /// <summary>
        /// Only a repeatable completion record carries a time. The mission stays locked for
        /// reset_timer seconds after it. Example: reset_timer 3600 and completion at 10:00 keep it
        /// locked at 10:30 and free it at 11:00.
        /// </summary>
        public bool IsMissionLockedByTimer(string id, DateTime utcNow, List<CompletedMissionData> completedMissions)
        {
            var mission = reference.Get<MissionRef>(id);
            if (mission.reset_timer > 0)
            {
                var repeatableMission = completedMissions.Find(m => m.Id == mission.id) as CompletedRepeatableMissionData;
                if (repeatableMission != null)
                {
                    var completeTime = repeatableMission.CompletionTime
                                       + new TimeSpan(0, 0, mission.reset_timer);

                    if (utcNow < completeTime)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A mission counts as completed when any completion record carries its id.
        /// </summary>
        public bool IsMissionCompleted(string id)
        {
            return IsMissionCompleted(id, gameState.PlayerData.CompletedMissions_02);
        }

        public bool IsMissionCompleted(string id, ICollection<CompletedMissionData> completedMissions)
        {
            foreach (var data in completedMissions)
            {
                if (data.Id == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Trial missions and missions without a required weapon type always pass. Otherwise an
        /// equipped weapon of that type must reach the required power, counting its upgrades.
        /// </summary>
        public bool IsMissionRequirementsMet(string id)
        {
            var requirementsMet = true;
            var missionRef = reference.Get<MissionRef>(id);
            if (missionRef.mission_type != MissionType.trial && missionRef.weapon_required != WeaponType.Unknown)
            {
                var weaponRef = GetEquippedWeaponByType(missionRef.weapon_required);
                if (weaponRef != null)
                {
                    requirementsMet = GetPower(weaponRef.id, weaponRef) >= missionRef.weapon_power_required;
                }
                else
                {
                    requirementsMet = false;
                }
            }

            return requirementsMet;
        }

        private bool IsMissionLocked(string id)
        {
            return IsMissionLocked(id, gameState.PlayerData.CompletedMissions_02);
        }

        /// <summary>
        /// Locked when a tree parent is not yet completed, or when any completed mission lists this
        /// one as obsolete.
        /// </summary>
        public bool IsMissionLocked(string id, ICollection<CompletedMissionData> completedMissions)
        {
            var earnedMissions = new List<string>();
            foreach (var data in completedMissions)
                earnedMissions.Add(data.Id);

            if (!this.IsTreeNodeRefParentsEarned(id, earnedMissions))
                return true;

            foreach (var earned in earnedMissions)
                if (this.IsMissionLockedByOther(id, earned))
                    return true;

            return false;
        }

        /// <summary>
        /// Every parent must be in the earned list. A node with no parents counts as earned.
        /// </summary>
        private bool IsTreeNodeRefParentsEarned(string id, ICollection<string> earned)
        {
            var treeNodeRef = reference.Get<TreeNodeRef>(id);
            foreach (var parent in treeNodeRef.Parents)
            {
                if (!earned.Contains(parent.id))
                    return false;
            }
            return true;
        }

        private bool IsMissionLockedByOther(string baseMission, string lockedByMission)
        {
            // The completed mission's obsolete list decides whether it hides baseMission.
            return this.reference.Get<MissionRef>(lockedByMission).obsolete_missions_list.Contains(baseMission);
        }

        /// <summary>
        /// Offers with level 0 or below are never started by level-ups; each matching one gets a
        /// watchdog lasting duration_hours.
        /// </summary>
        private void CheckForNewLimitedTimeOffersForLevel(int level, DateTime now)
        {
            foreach (var watchdog in reference.GetAll<LimitedTimeOfferRef>())
            {
                if (watchdog.level > 0 && watchdog.level == level)
                {
                    AddWatchdogItem(watchdog.id, now.AddHours(watchdog.duration_hours));
                }
            }
        }

        /// <summary>
        /// Same as the level trigger, keyed by the completed mission's id.
        /// </summary>
        private void CheckForNewLimitedTimeOffersForMission(MissionRef mission, DateTime now)
        {
            foreach (var watchdog in reference.GetAll<LimitedTimeOfferRef>())
            {
                if (!string.IsNullOrEmpty(watchdog.mission_id) && watchdog.mission_id == mission.id)
                {
                    AddWatchdogItem(watchdog.id, now.AddHours(watchdog.duration_hours));
                }
            }
        }
        #endregion Mission code

        #region Crafting
        /// <summary>
        /// Only items with a recipe can be crafted. Always-addable results pass, weapons need a
        /// free slot, and any other result type asserts and returns false.
        /// </summary>
        public bool CanBeCrafted(StoreItemRef storeItem)
        {
            if (storeItem.craftRecipe == null)
                return false;

            var itemId = storeItem.Get_item_id();
            var itemRef = reference.Find<EntityRef>(itemId);
            Assertion.Check(itemRef != null);

            if (itemRef is IAlwaysAddableRef) 
                return true;

            if (itemRef is WeaponRef) 
                return gameState.Inventory.CanWeaponBeAdded(itemId);

            Assertion.Fail();
            return false;
        }

        /// <summary>
        /// Returns true at the first linked store item whose entity is always addable. Otherwise
        /// the part is addable only if no linked recipe is already fully covered by the inventory
        /// and every linked entity can still be added. A part with no linked store items is not
        /// addable.
        /// </summary>
        public bool CanBeAddedCraftingPart(CraftPartRef partRef)
        {
            if (partRef == null)
                return false;

            if(partRef.linkedStoreItems.Count == 0)
                return false;

            bool isReferenceAddable = true;
            foreach (var item in partRef.linkedStoreItems)
            {
                var itemRef = reference.Find<EntityRef>(item.Get_item_id());
                if (itemRef is IAlwaysAddableRef)
                    return true; 

                if (IsEnoughIngredients(item.craftRecipe) || !CanBeAdded(itemRef.id))
                    isReferenceAddable = false;
            }
            return isReferenceAddable;
        }

        public bool CanBeCraftedNow(StoreItemRef storeItem)
        {
            return CanBeCrafted(storeItem) && IsEnoughIngredients(storeItem.craftRecipe);
        }

        /// <summary>
        /// Every ingredient must be owned in its full amount; a recipe with no ingredients passes.
        /// </summary>
        public bool IsEnoughIngredients(CraftRecipeRef recipe)
        {
            return recipe.ingredients.All(i => gameState.Inventory.GetCountableItemCount(i.craftPartId) >= i.amount);
        }

        /// <summary>
        /// Sums the owned counts of the recipe's parts without capping at the required amounts.
        /// Example: a recipe with 2 A and 3 B, with 5 A and 1 B owned, gives 6.
        /// </summary>
        public int GetAmountOfIngredients(CraftRecipeRef recipe)
        {
            int ingrCount = 0;
            recipe.ingredients.ForEach(i => ingrCount += gameState.Inventory.GetCountableItemCount(i.craftPartId));

            return ingrCount;
        }

        /// <summary>
        /// Takes every ingredient without checking counts, so callers confirm IsEnoughIngredients
        /// first.
        /// </summary>
        public void ConsumeIngredients(CraftRecipeRef recipe)
        {
            recipe.ingredients.ForEach(i => gameState.Inventory.ConsumeItem(i.craftPartId, i.amount));
        }

        /// <summary>
        /// Crafts an item based on the recipe.
        ///     This method takes ingredients from inventory and add the item.
        /// </summary>
        /// <param name="storeItem">The StoreItem with defined craft recipe.</param>
        public void Craft(StoreItemRef storeItem)
        {
            // A missing recipe asserts. Without enough ingredients the call silently does nothing,
            // and CanBeCrafted is not consulted here.
            var recipe = storeItem.craftRecipe;
            Assertion.Check(recipe != null, "Can't craft item without recipe: {0}", storeItem.id);

            if (IsEnoughIngredients(recipe))
            {
                ConsumeIngredients(recipe);
                AddStoreItemGeneric(storeItem, false);
            }
        }
        #endregion Crafting

        #region Dropping
        /// <summary>
        /// Returns a list of droped items for the mission.
        /// </summary>
        public List<StoreItemRef> GetDropForMission(bool win, string missionId)
        {
            // Losing, or an unknown mission, yields an empty list. The win drop comes from the
            // mission's drop group.
            if (win)
            {
                var mission = reference.Get<MissionRef>(missionId);
                if (mission != null)
                    return GenerateDrop(mission.Get_dropGroup_id());
            }
            return new List<StoreItemRef>();
        }

        /// <summary>
        /// Duel wins roll the drop group named in the pvp_mission_drop_group_id setting; a loss
        /// drops nothing.
        /// </summary>
        public List<StoreItemRef> GetDropForDuel(bool win)
        {
            if (win)
                return GenerateDrop(RefUtils.GetString(reference, "pvp_mission_drop_group_id"));
            return new List<StoreItemRef>();
        }

        /// <summary>
        /// No drops are rolled while the tutorial is in progress.
        /// </summary>
        public bool IsDropAvailable()
        {
            return !gameState.TutorialData.InProgress();
        }

        /// <summary>
        /// Creates a list of drops for the group.
        ///     First searches all droppers for the group and drop subgroup.
        ///     Filters droppers and left only ones who can be added to inventory
        ///     and have non empty checked with weighted randomizer for their chance. 
        /// </summary>
        /// <param name="dropGroup">Group to find it's drop.</param>
        public List<StoreItemRef> GenerateDrop(string dropGroup)
        {
            // Rolls at most one drop per subgroup of dropGroup. Droppers that are disabled, in
            // another group, or whose item cannot be added are left out before the roll.
            var res = new List<StoreItemRef>();
            if (!IsDropAvailable())
                return res;

            var drops = new Dictionary<string, List<DropRef>>();

            foreach (var dropper in reference.GetAll<DropRef>())
            {
                if (!dropper.Get_enabled()) continue;
                if (dropper.Get_dropGroup() != dropGroup) continue;
                // A dropper without a store item still takes part, as a weighted outcome that
                // gives nothing.
                if (dropper.storeItem != null)
                {
                    if (!CanBeAdded(dropper.storeItem.Get_item_id())) continue;
                }

                List<DropRef> l;
                if (!drops.TryGetValue(dropper.Get_dropSubGroup(), out l))
                {
                    l = new List<DropRef>();
                    drops[dropper.Get_dropSubGroup()] = l;
                }
                l.Add(dropper);
            }

            // The result follows dictionary enumeration order, not configuration order.
            foreach (var dropList in drops.Values)
            {
                float totalWeight = 0;
                foreach (var dr in dropList)
                    totalWeight += dr.Get_weight();

                // Weighted pick: subtract weights until the roll reaches zero or below. Example:
                // weights 1 and 3 give a total of 4; a roll of 2.5 becomes 1.5 and then -1.5, so
                // the second dropper wins.
                var r = UnityEngine.Random.Range(0f, totalWeight);
                foreach (var drop in dropList)
                {
                    r -= drop.Get_weight();
                    if (r <= 0)
                    {
                        if (drop.storeItem != null)
                            res.Add(drop.storeItem);
                        break;
                    }
                }
            }

            return res;
        }
        #endregion Dropping


        /// <summary>
        /// Makes a repeatable mission set playable again by moving the completion time of every
        /// completed repeatable mission in it back by the largest reset_timer in the set. Example:
        /// largest timer 7200 s turns a 12:00 completion into 10:00. An empty mission list makes
        /// LINQ Max throw.
        /// </summary>
        public void UnlockRepeatableMissionsSet(string id)
        {
            var missionsSet = reference.Get<MissionsSetRef>(id);

            var timeShift = new TimeSpan(0, 0, missionsSet.missions.Select(m => m.reset_timer).Max());

            // Move completion time to the past to unlock the first mission.
            foreach (var completedMission in gameState.PlayerData.CompletedMissions_02)
            {
                if (completedMission is CompletedRepeatableMissionData && missionsSet.missions.Exists(m => m.id == completedMission.Id))
                {
                    (completedMission as CompletedRepeatableMissionData).CompletionTime -= timeShift;
                }
            }
        }

        public bool IsMissionCurrentMissionInSet(string id)
        {
            return IsMissionCurrentMissionInSet(id, gameState.PlayerData.CompletedMissions_02);
        }

        /// <summary>
        /// The current mission of a set is the first one, in set order, that has no completion
        /// record. If every mission is completed, it is the repeatable one with the earliest
        /// completion time. Missions outside a set never count as current.
        /// </summary>
        public bool IsMissionCurrentMissionInSet(string id, ICollection<CompletedMissionData> completedMissions)
        {
            var missionRef = reference.Get<MissionRef>(id);
            if (missionRef.missions_set_ref == null)
                return false;

            //find a mission that need to be unlocked now. 
            //It should not be completed or have earliest completion datetime.
            MissionRef lastCompletedMissionInSet = null;
            var lastCompletionTime = DateTime.MaxValue;
            foreach (var missionInSet in missionRef.missions_set_ref.missions)
            {
                // Completed non-repeatable missions in the set are passed over by both branches
                // below.
                var completedMission = completedMissions.FirstOrDefault(m => m.Id == missionInSet.id);
                if (completedMission == null)
                {
                    lastCompletedMissionInSet = missionInSet;
                    break;
                }
                else if (completedMission is CompletedRepeatableMissionData)
                {
                    var completionTime = (completedMission as CompletedRepeatableMissionData).CompletionTime;
                    if (completionTime < lastCompletionTime)
                    {
                        lastCompletedMissionInSet = missionInSet;
                        lastCompletionTime = completionTime;
                    }
                }
            }

            return missionRef == lastCompletedMissionInSet;
        }

        /// <summary>
        /// Base power plus the power of every owned upgrade for this item. It is 0 when the item is
        /// not owned or has no power data.
        /// </summary>
        public int GetPower(string id, IPowerRef iPowerRef)
        {
            int power = 0;
            if (iPowerRef != null && gameState.Inventory.HasItem(id))
            {
                power = iPowerRef.power;
                var allUpgrades = gameState.Inventory.GetAllUpgrades();
                // Only upgrades that target this item id are summed.
                var upgradesRefs = InventoryUtils.GetUpgradesRef<UpgradeRef>(reference, allUpgrades, id);
                foreach (var upgrade in upgradesRefs)
                {
                    power += upgrade.power;
                }
            }
            return power;
        }
        
        #region Wallet & Upgrades code

        public bool IsUpgradePurchaised(string id)
        {
            return gameState.Inventory.HasUpgrade(id);
        }

        /// <summary>
        /// An upgrade is locked until its tree parents are purchased. For level 1 and above, the
        /// item must also already carry enough upgrades per the requirement row for the same item
        /// and tier. Example: level 2 with UpgradeCounts [1, 3] needs 3 upgrades on the item.
        /// </summary>
        public bool IsUpgradeLocked(string id)
        {
            if (!this.IsTreeNodeRefParentsEarned(id, gameState.Inventory.GetAllUpgrades()))
                return true;

            var upgradeRef = reference.Get<UpgradeRef>(id);
            int level = upgradeRef.level;
            if (level == 0)
                return false;

            var itemId = upgradeRef.upgradable_item_id;
            var upgradeRequirementsRef = reference.GetAll<UpgradeRequirementsRef>().Find(r => r.upgradable_item_id == itemId && r.upgrade_tier == upgradeRef.tier);

            return GetUpgradesNumber(itemId) < upgradeRequirementsRef.UpgradeCounts[level - 1];
        }

        /// <summary>
        /// Available means not owned and not locked.
        /// </summary>
        public bool IsUpgradeAvailable(string id)
        {
            return !IsUpgradePurchaised(id) && !IsUpgradeLocked(id);
        }

        #endregion Wallet & Upgrades code
        #endregion // Missions/Duels code


        #region Mission results 
        /// <summary>
        /// Finish the currently active mission.
        /// </summary>
        /// <param name="win">True if win.</param>
        /// <param name="droppedStoreItems">All items that will be dropped, based on the win result.</param>
        public void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            // The active mission is finished first and cleared afterwards, because the private
            // overload reads ActiveMissionID for the video offer.
            FinishMission(win, offerVideoAvailable, completeTime, gameState.ActiveMissionID, rewardId, droppedStoreItems);
            gameState.ActiveMissionID = null;
        }

        /// <summary>
        /// Records a win, applies the reward and event AP, grants drops and may start a video offer
        /// watchdog. A lost mission still gets its reward and drops when a reward id or drop list
        /// is supplied.
        /// </summary>
        private void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string missionId, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            LoggerSingleton<Logger>.Info("Mission finished: ", missionId);
            var mission = reference.Get<MissionRef>(missionId);

            if (win)
            {
                // Each mission keeps a single completion record, replaced on every win. Repeatable
                // missions get a record with the completion time so the reset timer can run.
                var index = gameState.PlayerData.CompletedMissions_02.FindIndex(m => m.Id == mission.id);
                CompletedMissionData completedMissionData;
                if (mission.reset_timer > 0)
                {
                    completedMissionData = new CompletedRepeatableMissionData(mission.id, completeTime);
                }
                else
                {
                    completedMissionData = new CompletedMissionData(mission.id);
                }
                if (index >= 0)
                    gameState.PlayerData.CompletedMissions_02.RemoveAt(index);
                gameState.PlayerData.CompletedMissions_02.Add(completedMissionData);

                CheckForNewLimitedTimeOffersForMission(mission, completeTime);
                PlayRulesVIPEvent.CheckForVIPEventsForMission(this, mission, completeTime);
            }

            // The reward is granted first; event AP then applies only when an event is running and
            // the reward carries VP.
            if (!string.IsNullOrEmpty(rewardId))
            {
                var reward = reference.Find<RewardRef>(rewardId);
                if (reward != null)
                {
                    GiveReward(reward, completeTime);
                }

                if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName) && reward != null && reward.vp > 0)
                {
                    var pvpRef = reference.Get<PVPEventRef>(gameState.PlayerData.CurrentEventName);
                    if (pvpRef != null)
                    {
                        var paceGained = 0;
                        if (win)
                        {
                            // Win AP grows with the win streak and stays at the last entry once
                            // the streak passes the list. Example: ap_win_int [10, 15, 20] with 5
                            // consecutive wins gives 20.
                            if (gameState.consecutiveWins < pvpRef.ap_win_int.Count)
                                paceGained = pvpRef.ap_win_int[gameState.consecutiveWins];
                            else
                                paceGained = pvpRef.ap_win_int[pvpRef.ap_win_int.Count - 1];
                        }
                        else
                        {
                            paceGained = pvpRef.ap_lose;
                        }
                        // Score thresholds crossed between the old and new AP are rewarded before
                        // AP is raised, since the window is computed from the old value.
                        var rewards = GetCurrentEventScoreReward(gameState.AP, gameState.AP + paceGained);
                        foreach (var curReward in rewards)
                        {
                            GiveReward(curReward, completeTime);
                        }
                        gameState.AP += paceGained;
                        if (win)
                            gameState.consecutiveWins++;
                        else
                            gameState.consecutiveWins = 0;
                    }
                }
            }

            // Each drop is checked again because earlier grants in this call may have filled a
            // slot.
            foreach (var droppedStoreItem in droppedStoreItems)
            {
                if (CanBeAdded(droppedStoreItem.Get_item_id()))
                    AddStoreItemGeneric(droppedStoreItem, false);
            }

            // A video offer found for the result starts a watchdog that keeps it offered for
            // periodInHours.
            if (offerVideoAvailable)
            {
                var cvaOfferRef = GetCVAOffer(win);
                if (cvaOfferRef != null)
                {
                    AddWatchdogItem(cvaOfferRef.id, completeTime.AddHours(cvaOfferRef.periodInHours));
                }
            }
        }

        /// <summary>
        /// Removes one completion record; matching is done by List.Remove's equality.
        /// </summary>
        public void RemoveMission(CompletedMissionData mission)
        {
            gameState.PlayerData.CompletedMissions_02.Remove(mission);
        }

        /// <summary>
        /// May return null when the mission names no reward or an unknown one.
        /// </summary>
        public RewardRef GetRewardsForMission(MissionRef mission, bool win)
        {
            return reference.Find<RewardRef>(win ? mission.reward_id_win : mission.reward_id_lose);
        }

        /// <summary>
        /// Expects ActiveDuelData to be stored already through StoreDuelData. All-in duels drain
        /// max energy, other duels cost one bar unless PVP is free. Starting a duel also drops the
        /// player's own shields.
        /// </summary>
        public void StartDuel(string mailID, bool allIn, DateTime startTime)
        {
            LoggerSingleton<Logger>.Info("Duel with  {0} started, mailId = {1}", gameState.ActiveDuelData.opponentId, mailID);
            gameState.ActiveDuelData.revengeMailId = mailID;
            gameState.consecutivePvpFinds = 0;
            gameState.IsDuelAllIn = allIn;
            if (!gameState.TutorialData.PVPIsFree())
            {
                if (allIn)
                    ConsumeAllEnergy(startTime);
                else
                    ConsumeOneEnergy(startTime);
            }
            RemoveAllShields(startTime);
        }

        private void ConsumeOneEnergy(DateTime consumeTime)
        {
            ConsumeEnergy(1, consumeTime);
        }

        private void ConsumeAllEnergy(DateTime consumeTime)
        {
            ConsumeEnergy(GetMaxEnergy(), consumeTime);
        }

        /// <summary>
        /// Lowers energy by count. The restore timer is restarted only when spending from full;
        /// when already below max, the old timestamp keeps regeneration progress. The result is not
        /// floored at zero.
        /// </summary>
        private void ConsumeEnergy(int count, DateTime consumeTime)
        {
            int maxEnergyCount = GetMaxEnergy();

            if (gameState.PlayerData.EnergyBars == maxEnergyCount)
            {
                gameState.PlayerData.LastEnergyWaistOrRestore = consumeTime;
            }
            gameState.PlayerData.EnergyBars -= count;
        }

        /// <summary>
        /// vp_win scaled by the all-in multiplier and truncated. Example: 30 times 1.5 gives 45.
        /// </summary>
        private int GetDuelVictoryPointsCount()
        {
            var allInMultipier = gameState.IsDuelAllIn ? RefUtils.GetFloat(reference, "all_in_pvp_reward_multiplier") : 1.0f;
            return (int)(RefUtils.GetInt(reference, "vp_win") * allInMultipier);
        }
      
        /// <summary>
        /// Applies a duel result: VP and revenge on a win, event score rewards, drops, AP, bracket
        /// points, experience and stolen third currency. It may start a video offer, and it clears
        /// ActiveDuelData last.
        /// </summary>
        public void FinishDuel(RewardData reward, bool offerVideoAvailable, DateTime now, List<StoreItemRef> droppedStoreItems)
        {
            LoggerSingleton<Logger>.Info("Duel finished, reward: {0}", reward);
            if (reward.Win)
            {
                // Update PVP Rankings points.
                gameState.pvpWinPoints += reward.VictoryPoints;

                // A won revenge duel records its mail so the revenge is not offered again.
                if (gameState.ActiveDuelData.revengeMailId != null)
                {
                    gameState.RevengedMails.Add(new RevengedMailData{Id = gameState.ActiveDuelData.revengeMailId});
                }
            } 

            // Reward windows are computed from the pre-update AP and bracket points. Bracket
            // rewards use the VP even when the duel is lost.
            var paceRewards = GetCurrentEventScoreReward(gameState.AP, gameState.AP + reward.AP);
            paceRewards.AddRange(GetCurrentBracketEventScoreReward(gameState.bracketEventPoints, gameState.bracketEventPoints + reward.VictoryPoints));
            foreach (var paceReward in paceRewards)
            {
                GiveReward(paceReward, now);
            }
            foreach (var droppedStoreItem in droppedStoreItems)
            {
                if (CanBeAdded(droppedStoreItem.Get_item_id()))
                    AddStoreItemGeneric(droppedStoreItem, false);
            }

            // Event points.
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName))
            {
                if (reward.Win)
                {
                    gameState.consecutiveWins++;
                }
                else
                {
                    gameState.consecutiveWins = 0;
                }
                // AP and the streak change only while a regular event is running.
                gameState.AP += reward.AP;
            }
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventName) && reward.Win)
            {
                gameState.bracketEventPoints += reward.VictoryPoints;
            }

            // Add rewards.
            AddExperience(reward.Experience, now);
            // Both third-currency credits go through AddCurrency, so the vault cap clamps them.
            AddCurrency(reward.ThirdCurrencyVault, CountableItem.Type.tc, CurrencySource.STEAL_VAULT);
            AddCurrency(reward.ThirdCurrencySupply, CountableItem.Type.tc, CurrencySource.STEAL_SUPPLY);

            if (offerVideoAvailable)
            {
                var eventRef = GetCVAPVPOffer(reward.Win);
                if (eventRef != null)
                {
                    // The first full-energy-loss offer marks itself as viewed and is replaced by
                    // the first every-time energy offer, so the full-loss offer does not come
                    // back.
                    if (eventRef.energyEventType == CVAOfferRef.EnergyEventType.FullLost)
                    {
                        gameState.isFullEngergyCVAViewed = true;

                        List<CVAOfferRef> offers = GetAvailableCVAOffersByType(CVAOfferRef.EventType.Energy,
                            CVAOfferRef.MissionResultType.None, CVAOfferRef.EnergyEventType.EveryTime, 1,
                            string.Empty);

                        if (offers.Count > 0)
                        {
                            AddWatchdogItem(offers[0].id, now.AddHours(offers[0].periodInHours));
                        }
                    }
                    else
                    {
                        AddWatchdogItem(eventRef.id, now.AddHours(eventRef.periodInHours));
                    }
                }
            }

            // Cleared last, because GetCVAPVPOffer above still reads the opponent's room set.
            gameState.ActiveDuelData = null;
        }       

        public List<PVPEventRewardRef> GetCurrentEventScoreReward(long scorePrev, long scoreCurrent)
        {
            return GetScoreRewardByEventName(gameState.PlayerData.CurrentEventName, string.Empty, scorePrev, scoreCurrent);
        }

        /// <summary>
        /// Bracket score rewards apply only once the player already has bracket points and a
        /// bracket assigned. Points rising from 0 give nothing.
        /// </summary>
        public List<PVPEventRewardRef> GetCurrentBracketEventScoreReward(long scorePrev, long scoreCurrent)
        {
            if (gameState.bracketEventPoints > 0 && !string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventBracketRefId))
                return GetScoreRewardByEventName(gameState.PlayerData.CurrentBracketEventName, gameState.PlayerData.CurrentBracketEventBracketRefId,
                    scorePrev, scoreCurrent);
            return new List<PVPEventRewardRef>();
        }

        /// <summary>
        /// No event name gives an empty list; otherwise it returns the rewards whose score lies in
        /// (scorePrev, scoreCurrent].
        /// </summary>
        public List<PVPEventRewardRef> GetScoreRewardByEventName(string eventName, string bracketId, long scorePrev, long scoreCurrent)
        {
            var rewards = new List<PVPEventRewardRef>();

            if (!string.IsNullOrEmpty(eventName))
            {
                rewards = GetRewardsForParticipating(eventName, bracketId, scorePrev, scoreCurrent);
            }
            return rewards;
        }

        /// <summary>
        /// Counts PVP wins and losses in player data.
        /// </summary>
        public void RegisterPVPResult(bool win)
        {
            if (win)
            {
                gameState.PlayerData.Wins++;
            }
            else
            {
                gameState.PlayerData.Loses++;
            }
        }
        #endregion // Mission results

        #region Inventory spend

        /// <summary>
        /// Asserts that the armor exists in the reference. The new record carries only the id.
        /// </summary>
        private ArmorData CreateArmorData(string id)
        {
            var entity = reference.Find<ArmorRef>(id);
            Assertion.Check(entity != null, "Not found reference id: " + id + " for: " + typeof(ArmorRef).Name);
            return new ArmorData {Id = id};
        }

        /// <summary>
        /// Early unlocks are granted through the generic path with analytics.
        /// </summary>
        public void BuyEarlyUnlock(StoreItemRef storeItem)
        {
            AddStoreItemGeneric(storeItem, false);
        }

        public void AddBoughtEarlyUnlock(StoreItemRef storeItem)
        {
            AddBoughtEarlyUnlock(storeItem, true);
        }

        /// <summary>
        /// The analytics flag lets silent grants, such as mystery boxes, skip the item-source
        /// event.
        /// </summary>
        public void AddBoughtEarlyUnlock(StoreItemRef storeItem, bool withAnalytic)
        {
            gameState.Inventory.AddEarlyUnlockItem(storeItem.Get_item_id());
            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
            }
        }

        public void AddBoughtArmor(StoreItemRef storeItem)
        {
            AddBoughtArmor(storeItem, true);
        }

        public void AddBoughtArmor(StoreItemRef storeItem, bool withAnalytic)
        {
            gameState.Inventory.AddArmor(CreateArmorData(storeItem.Get_item_id()));
            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
            }
        }

        public void AddBoughtWeapon(StoreItemRef storeItem)
        {
            AddBoughtWeapon(storeItem, true);
        }

        /// <summary>
        /// The receiver is told about the new weapon id after the inventory change.
        /// </summary>
        public void AddBoughtWeapon(StoreItemRef storeItem, bool withAnalytic)
        {
            var itemId = storeItem.Get_item_id();
            gameState.Inventory.AddWeapon(itemId);

            this._callbackReceiver.OnAddWeapon(itemId); 

            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
            }
        }

        public void AddBoughtBaseUnitSet(StoreItemRef storeItem)
        {
            AddBoughtBaseUnitSet(storeItem, true);
        }

        public void AddBoughtBaseUnitSet(StoreItemRef storeItem, bool withAnalytic)
        {
            gameState.Inventory.AddBaseUnitSet(storeItem.Get_item_id());
            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
            }
        }

        public void AddBoughtCountable(StoreItemRef storeItem)
        {
            AddBoughtCountable(storeItem, true);
        }

        /// <summary>
        /// Adds the store item's amount of the entity, then logs the source.
        /// </summary>
        public void AddBoughtCountable(StoreItemRef storeItem, bool withAnalytic)
        {
            var itemId = storeItem.Get_item_id();
            AddCountable(itemId, storeItem.Get_amount());
            
            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
            }
        }

        /// <summary>
        /// Adds to the inventory count and notifies the receiver; no cap is applied here.
        /// </summary>
        public void AddCountable(string itemId, int amount)
        {
            gameState.Inventory.AddCountableItem(itemId, amount);
            this._callbackReceiver.OnAddCountable(itemId);
        }

        /// <summary>
        /// The countable add is silent, so drones are logged only as crafted, not as an item
        /// source.
        /// </summary>
        public void AddBoughtDrone(StoreItemRef storeItem, bool withAnalytic)
        {
            AddBoughtCountable(storeItem, false);

            if (withAnalytic)
            {
                Env.gameAnalytics.ECO__CRAFT_DRONE(storeItem);
            }
        }


        /// <summary>
        /// Three cases. With no timer, the upgrade is granted at once. A timed item paid in hc
        /// finishes immediately, removing any running timer and granting only if not yet owned. A
        /// timed item paid in another currency starts a watchdog, and FinishWatchdogForItem grants
        /// it later.
        /// </summary>
        public void BuyWeaponUpgrade(StoreItemRef item, CountableItem.Type currency, DateTime currentTime)
        {
            var watchdogItem = GetWatchdogItem(item.id);
            if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
            {
                if (item.Get_timer() > 0f)
                {
                    if (watchdogItem != null)
                        gameState.WatchdogItems.Remove(watchdogItem);

                    if (!IsUpgradePurchaised(item.Get_item_id()))
                        AddBoughtWeaponUpgrade(item);
                }
                else
                {
                    AddBoughtWeaponUpgrade(item);
                }
            }
            else
            {
                // A second timer for the same upgrade is not allowed.
                Assertion.Check(watchdogItem == null, "You try to start double timer for upgrade " + item.id);
                AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        public void AddBoughtWeaponUpgrade(StoreItemRef storeItem)
        {
            AssignWeaponUpgrade(storeItem.Get_item_id());
        }

        /// <summary>
        /// Same three cases as BuyWeaponUpgrade, applied to base upgrades.
        /// </summary>
        public void BuyBaseUpgrade(StoreItemRef item, CountableItem.Type currency, DateTime currentTime)
        {
            var watchdogItem = GetWatchdogItem(item.id);
            if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
            {
                if (item.Get_timer() > 0f)
                {
                    if (watchdogItem != null)
                        gameState.WatchdogItems.Remove(watchdogItem);

                    if (!IsUpgradePurchaised(item.Get_item_id()))
                        AddBoughtBaseUpgrade(item);
                }
                else
                {
                    AddBoughtBaseUpgrade(item);
                }
            }
            else
            {
                Assertion.Check(watchdogItem == null, "You try to start double timer for upgrade " + item.id);
                AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        /// <summary>
        /// Calculator is notified after every base upgrade grant, including those from finished
        /// timers.
        /// </summary>
        public void AddBoughtBaseUpgrade(StoreItemRef storeItem)
        {
            AssignBaseUpgrade(storeItem.Get_item_id());
            
            Calculator.BaseUpgradeWasAdded();
        }

        /// <summary>
        /// The pack logs one item-source event, and each content item logs its own as it is
        /// granted. Contents that cannot be added are skipped.
        /// </summary>
        public void AddBoughtItemPack(ItemPackRef itemPack)
        {
            Env.gameAnalytics.ECO__ITEM_SOURCE(itemPack);
            foreach (var storeItemId in itemPack.store_item_ids)
            {
                StoreItemRef itemRef = reference.Get<StoreItemRef>(storeItemId);

                if(CanBeAdded(itemRef.Get_item_id()))
                    AddStoreItemGeneric(itemRef, false);
            }
        }


        /// <summary>
        /// Grants the upgrade behind a finished timer unless already owned. The watchdog id is the
        /// store item id. Watchdogs that are not upgrades, such as shields or offers, are ignored,
        /// and the watchdog entry itself is not removed here.
        /// </summary>
        public void FinishWatchdogForItem(WatchdogItem item)
        {
            var storeItem = reference.Find<StoreItemRef>(item.Id) as StoreItemRef;
            var upgrade = storeItem == null ? null : reference.Find<UpgradeRef>(storeItem.Get_item_id());

            if (upgrade != null && upgrade is BaseUpgradeRef)
            {
                if (!IsUpgradePurchaised(upgrade.id))
                    AddBoughtBaseUpgrade(storeItem);
            }
            else if (upgrade != null && upgrade is WeaponUpgradeRef)
            {
                if (!IsUpgradePurchaised(upgrade.id))
                    AddBoughtWeaponUpgrade(storeItem);
            }
        }

        /// <summary>
        /// The base view is re-rolled only when the upgrade moves the base into a different
        /// room-set group, so a plain upgrade keeps the current look.
        /// </summary>
        public void AssignBaseUpgrade(string upgrade_id)
        {
            var prevGroupId = RefUtils.GetCurrentBaseRoomSetGroupId(reference, gameState.Inventory.GetBaseUpgrades());

            gameState.Inventory.AddBaseUpgrade(upgrade_id);

            var newGroupId = RefUtils.GetCurrentBaseRoomSetGroupId(reference, gameState.Inventory.GetBaseUpgrades());

            // If base upgrade has changed to different view, then it's ok to update roomSetId.
            if (prevGroupId != newGroupId)
                gameState.Inventory.SetBaseRoomSet(RefUtils.GetRandomBaseRoomSetId(reference, gameState.Inventory.GetBaseUpgrades()));
        }

        /// <summary>
        /// Adds the upgrade id to the inventory with no check or notification.
        /// </summary>
        public void AssignWeaponUpgrade(string upgrade_id)
        {
            gameState.Inventory.AddWeaponUpgrade(upgrade_id);
        }

        /// <summary>
        /// Only one shield is active at a time: existing shields are removed first, which may pull
        /// pvpUnBlockTime back, and the new one then extends it.
        /// </summary>
        public void EquipShield(StoreItemRef item, DateTime startTime)
        {
            var shieldRef = reference.Get<ShieldRef>(item.Get_item_id());

            // Currently we can have only one shield equipped.
            RemoveAllShields(startTime);
            AddShield(shieldRef, startTime);
           
            _callbackReceiver.OnEquipItem(shieldRef.id);
        }

        /// <summary>
        /// Gives item player as a reward for mystery box.
        /// </summary>
        public void GiveRewardForMysteryBox(string rewardItemId)
        {
            // Mystery box prizes are granted without analytics and only when addable.
            var mysteryBox = reference.Find<StoreItemRef>(rewardItemId);
            if (mysteryBox != null && CanBeAdded(mysteryBox.Get_item_id()))
                AddStoreItemGeneric(mysteryBox, false, false);
        }
        #endregion // Inventory spend

        #region Energy
        /// <summary>
        /// Process time changes and updates in energy -> returns current energy count.
        /// </summary>
        public int GetEnergyParamsByTime(DateTime now)
        {
            // Restores energy for the time passed and stores it. Example: restore time 600 s, max
            // 5, 2 bars, last change 12:00 and now 12:25 give 2 restored bars, 4 bars in total,
            // and a timestamp of 12:20. The extra 5 minutes carry over.
            int energyBars = gameState.PlayerData.EnergyBars;
            int maxEnergy = GetMaxEnergy();
            if (energyBars < maxEnergy)
            {
                DateTime lastEnergyWaistOrRestore = gameState.PlayerData.LastEnergyWaistOrRestore;
                double timeFromLastChance = (now - lastEnergyWaistOrRestore).TotalSeconds;
                int timeToRestoreEnergyInSecondsFromConfig = RefUtils.GetInt(reference, "energy_restore_time");
                // Integer division drops partial progress, which stays in the timestamp.
                int energyCountCanBeRestored = (int)(timeFromLastChance / timeToRestoreEnergyInSecondsFromConfig);
                // Restoration never goes above max energy.
                int restoredEnergyCount = energyCountCanBeRestored < maxEnergy - energyBars ? energyCountCanBeRestored : maxEnergy - energyBars;
                if (restoredEnergyCount > 0)
                {
                    energyBars += restoredEnergyCount;
                    TimeSpan restoredTime = new TimeSpan(0, 0, restoredEnergyCount * timeToRestoreEnergyInSecondsFromConfig);
                    // The timestamp moves forward only by the time actually used up.
                    lastEnergyWaistOrRestore += restoredTime;
                    UpdateEnergyParams(energyBars, lastEnergyWaistOrRestore);
                }
            }
            return energyBars;
        }

        /// <summary>
        /// Reads the stored count; time-based regeneration shows only after GetEnergyParamsByTime
        /// has run.
        /// </summary>
        public bool CanConsumeEnergy(int count)
        {
            return gameState.PlayerData.EnergyBars >= count;
        }
        #endregion // Energy

        #region Leaderboards

        /// <summary>
        /// Rebuilds the current regular and bracket event names from the server's active
        /// leaderboards, skipping the TopScoreVP board. When several regular events appear, the
        /// last one wins. Missing bracket events clear every bracket field.
        /// </summary>
        public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend)
        {
            var activeLeaderboardNames = new List<string>();
            var currentEventName = string.Empty;
            var hasCurrentBracketEvent = false;
            foreach (var activeLeaderboard in activeLeaderboards)
            {
                activeLeaderboardNames.Add(activeLeaderboard.leaderboardTelbeToName);
                if (activeLeaderboard.leaderboardTelbeToName != "TopScoreVP")
                {
                    var eventRef = reference.Find<PVPEventRef>(activeLeaderboard.leaderboard);
                    if (eventRef != null)
                    {
                        switch (eventRef.eventType)
                        {
                            case PVPEventRef.EventType.PVPEvent:
                                currentEventName = activeLeaderboard.leaderboard;
                                break;
                            case PVPEventRef.EventType.PVPBracketEvent:
                                gameState.PlayerData.CurrentBracketEventName = activeLeaderboard.leaderboard;
                                gameState.PlayerData.CurrentBracketEventBracketName = currentEventBracketLeaderboardNameForSend;
                                // The bracket is picked once per bracket event and kept on later
                                // syncs, so the player's bracket does not change mid-event.
                                if (string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventBracketRefId))
                                {
                                    gameState.PlayerData.CurrentBracketEventBracketRefId = GetLeaderboardBracketForEvent(gameState.PlayerData.CurrentBracketEventName).id;
                                }
                                hasCurrentBracketEvent = true;
                                break;
                        }
                    }
                }
            }
            if (hasCurrentBracketEvent == false)
            {
                gameState.PlayerData.CurrentBracketEventName = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketName = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketRefId = string.Empty;
            }
            // An empty name here means no regular event is running, which turns off AP tracking in
            // FinishMission and FinishDuel.
            gameState.PlayerData.CurrentEventName = currentEventName;
            gameState.PlayerData.ActiveLeaderboards = activeLeaderboardNames;
            gameState.PlayerData.LastLeaderboardSync = lastLeaderboardSync;
        }

        #endregion // Leaderboards

        #region Game Settings
        /// <summary>
        /// Copies the settings straight into gameSettingsData.
        /// </summary>
        public void SetGameSettings(bool musicEnabled, bool soundsEnabled, int sensivityLevel, bool notificationsEnabled, bool braggingEnabled)
        {
            gameState.gameSettingsData.MusicEnabled = musicEnabled;
            gameState.gameSettingsData.SoundsEnabled = soundsEnabled;
            gameState.gameSettingsData.SensivityLevel = sensivityLevel;

            gameState.gameSettingsData.NotificationsEnabled = notificationsEnabled;
            gameState.gameSettingsData.BraggingEnabled = braggingEnabled;
        }
        #endregion

        #region Rewards
        /// <summary>
        /// Processes the reward.
        /// </summary>
        public void GiveReward(RewardRef reward, DateTime now)
        {
            // Credits a reward in order: currencies, VP, bracket score rewards, experience (which
            // may fire level-up rewards) and store items. Score rewards are themselves rewards and
            // pass through here again.
            LoggerSingleton<Logger>.Info("Got reward: ", reward.id);

           // Add currency from reward
            AddCurrency(reward.sc, CountableItem.Type.sc, CurrencySource.GAME);
            AddCurrency(reward.hc, CountableItem.Type.hc, CurrencySource.GAME);
            AddCurrency(reward.tc, CountableItem.Type.tc, CurrencySource.GAME);

            // Increase VP
            gameState.pvpWinPoints += reward.vp;

            // Event points.
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventName))
            {
                // Score windows use the bracket points before this reward's VP is added.
                List<PVPEventRewardRef> paceRewards = GetCurrentBracketEventScoreReward(gameState.bracketEventPoints, gameState.bracketEventPoints + reward.vp);
                foreach (var paceReward in paceRewards)
                {
                    GiveReward(paceReward, now);
                }
                gameState.bracketEventPoints += reward.vp;
            }

            // Add experience from reward.
            AddExperience(reward.xp, now);

            // Add Arms Cache Items from Reward.
            if (reward.store_item_ids.Count > 0)
            {
                // Store items that can no longer be added are skipped without replacement.
                foreach (var storeItemId in reward.store_item_ids)
                {
                    var storeItem = reference.Get<StoreItemRef>(storeItemId);

                    if (CanBeAdded(storeItem.Get_item_id()))
                        AddStoreItemGeneric(storeItem, false);
                }
            }
        }
        #endregion // Rewards

        /// <summary>
        /// Must run before StartDuel, which reads and updates this data.
        /// </summary>
        public void StoreDuelData(DuelData duelData)
        {
            gameState.ActiveDuelData = duelData;
        }

        /// <summary>
        /// Sets the nickname and marks it as changed.
        /// </summary>
        public void ChangeNickname(string nickname)
        {
            gameState.nickname = nickname;
            gameState.nicknameChanged = true;
        }

        #region Tutorial
        /// <summary>
        /// Set the tutorial step and process all the related logic.
        /// </summary>
        public void SetTutorialStep(TutorialData.Step tutorialStep)
        {
            // Step handling lives in PlayRulesTutorial, which gets this instance.
            PlayRulesTutorial.SetStep(this, tutorialStep);
        }
        #endregion // Tutorial

        #region Achievements

        public void ProcessAchievement(AchievementRef.Type achievementType, string achievementData)
        {
            PlayRulesAchievements.ProcessAchievement(this, achievementType, achievementData);
        }

        public void ResetAchievements()
        {
            PlayRulesAchievements.ResetAchievements(this);
        }
        #endregion // Achievements

        #region VIP event

        /// <summary>
        /// Refreshes the VIP event state first, then returns the current event.
        /// </summary>
        public VIPEventRef RefreshAndGetCurrentVIPEvent()
        {
            PlayRulesVIPEvent.RefreshVIPEvent(this);
            return PlayRulesVIPEvent.GetCurrentVIPEvent(this);
        }

        /// <summary>
        /// A reward id that is not found is passed on as null.
        /// </summary>
        public void GiveVIPEventReward(string rewardId)
        {
            var vipReward = reference.Find<VIPEventRewardRef>(rewardId);
            PlayRulesVIPEvent.GiveReward(this, vipReward);
        }

        #endregion // VIP event

        /// <summary>
        /// Records that the player has rated the game or declined to.
        /// </summary>
        public void OnRatedOrDeniedButtonPressed()
        {
            gameState.RatedOrDenied = true;
        }

        /// <summary>
        /// The counter indexes the PVP find price list in GetPvpFindPrice. Level-ups, duel starts
        /// and bot missions reset it.
        /// </summary>
        public void ProcessFindingOpponent()
        {
            if (!gameState.TutorialData.PVPIsFree())
            {
                gameState.consecutivePvpFinds++;
            }
        }

        #region Currency
        public void AddCurrency(int amount, CountableItem.Type currency, CurrencySource source)
        {
            AddCurrency(amount, currency, source, true);
        }

        /// <summary>
        /// Credits currency and reports the new balance. Third currency is capped at the vault:
        /// with a cap of 1000, 900 held and 250 added, only 100 is credited; when already above the
        /// cap, nothing is. Soft and hard currency are uncapped.
        /// </summary>
        public void AddCurrency(int amount, CountableItem.Type currency, CurrencySource source, bool withAnalytic)
        {
            int resultValue = 0;
            switch (currency)
            {
                case CountableItem.Type.hc:
                    {
                        gameState.Inventory.AddHardCurrency(amount);
                        resultValue = gameState.Inventory.HardCurrency;
                        break;
                    }
                case CountableItem.Type.sc:
                    {
                        gameState.Inventory.AddSoftCurrency(amount);
                        resultValue = gameState.Inventory.SoftCurrency;
                        break;
                    }
                case CountableItem.Type.tc:
                    {
                        int vaultCap = (int)GetInitBaseParameter(BaseUpgradeRef.Type.vault_cap);
                        if (amount + gameState.Inventory.ThirdCurrency > vaultCap)
                        {
                            amount = vaultCap - gameState.Inventory.ThirdCurrency;
                        }
                        gameState.Inventory.AddThirdCurrency(amount > 0 ? amount : 0);
                        resultValue = gameState.Inventory.ThirdCurrency;
                        break;
                    }
                default:
                    {
                        Assertion.Fail();
                        break;
                    }
            }

            // The receiver hears the balance even when nothing was added.
            this._callbackReceiver.OnCurrencyAmountChanged(currency, resultValue);

            // Analytics use the clamped amount and skip zero or negative credits.
            if(amount > 0 && withAnalytic)
            {
                Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(amount, currency, source);
            }
        }

        /// <summary>
        /// With conversion, the shortfall is paid in hc and the rest in the item's currency.
        /// Example: price 1000 sc with 700 owned converts a 300 sc shortfall to hc, spends that hc,
        /// then spends 700 sc.
        /// </summary>
        public void ConsumeCurrency(StoreItemRef item, CountableItem.Type currency, int amount, bool withConversion)
        {
            if (withConversion)
            {
                var lack = this.GetLackOfCurrency(currency, amount);
                var hcAmount = this.GetConvertedHCPrice(currency, lack);
                // A null item keeps the inner call from logging its own sink event, so the reasons
                // logged below are the only ones for the hc spent.
                this.ConsumeCurrency(null, CountableItem.Type.hc, hcAmount);

                Env.gameAnalytics.ECO__CURRENCY_SINK(hcAmount, CountableItem.Type.hc,
                    (currency == CountableItem.Type.sc ? Analytics.SINK_REASON.SC_CONVERSION : Analytics.SINK_REASON.TC_CONVERSION), item);
                Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(lack, currency, CurrencySource.CONVERSION, item);

                // Spends only what the player had, so the balance ends at zero rather than
                // negative.
                this.ConsumeCurrency(null, currency, amount - lack);

                if (item != null)
                {
                    Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, item);
                }
            }
            else
            {
                this.ConsumeCurrency(item, currency, amount);
            }
        }

        /// <summary>
        /// Zero or negative amounts are ignored, with no callback or analytics.
        /// </summary>
        public void ConsumeCurrency(StoreItemRef item, CountableItem.Type currency, int amount)
        {
            if (amount <= 0)
            {
                return;
            }
            int resultValue = 0;
            switch (currency)
            {
                case CountableItem.Type.sc:
                    {
                        gameState.Inventory.ConsumeSoftCurrency(amount);
                        resultValue = gameState.Inventory.SoftCurrency;
                        break;
                    }
                case CountableItem.Type.hc:
                    {
                        gameState.Inventory.ConsumeHardCurrency(amount);
                        resultValue = gameState.Inventory.HardCurrency;
                        // Every hc spend also advances the VIP event by the amount spent.
                        PlayRulesVIPEvent.UpdateVIPEventState(this, amount);
                        break;
                    }
                case CountableItem.Type.tc:
                    {
                        gameState.Inventory.ConsumeThirdCurrency(amount);
                        resultValue = gameState.Inventory.ThirdCurrency;
                        break;
                    }
                default:
                    {
                        Assertion.Fail();
                        break;
                    }
            }

            this._callbackReceiver.OnCurrencyAmountChanged(currency, resultValue);

            if (item != null)
            {
                Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, item);
            }
        }

        #endregion Currency

        #region Energy
        /// <summary>
        /// Compares hard currency with the refill price.
        /// </summary>
        public bool CanRefillEnergy(bool full)
        {
            return HardCurrency >= GetRefillEnergyPrice(full);
        }

        /// <summary>
        /// Does not check affordability itself; CanRefillEnergy covers that. A single refill adds
        /// one bar with no max cap.
        /// </summary>
        public void RefillEnergyForHC(bool full)
        {
            StoreItemRef item = GetRefillEnergyItem(full);
            ConsumeCurrency(item, CountableItem.Type.hc, GetRefillEnergyPrice(full));

            Env.gameAnalytics.ECO__ITEM_SOURCE(item);

            if (full)
            {
                SetEnergyToMax();
            }
            else
            {
                gameState.PlayerData.EnergyBars++;
            }
        }

        public bool CanConsumeItem(CountableItem.Type type)
        {
            return GetAmount(type) > 0;
        }
       
        /// <summary>
        /// Uses one energy item and clamps the result to max energy. Example: max 5, 4 bars and an
        /// item restoring 3 give 5.
        /// </summary>
        public void ConsumeEnergyItem(CountableItem.Type type)
        {
            gameState.Inventory.ConsumeItem(CountableItem.id(type), 1);
            gameState.PlayerData.EnergyBars += reference.Get<EnergyRef>(CountableItem.id(type)).restored_energy_count;

            if (gameState.PlayerData.EnergyBars > GetMaxEnergy())
                gameState.PlayerData.EnergyBars = GetMaxEnergy();
        }

        private void SetEnergyToMax()
        {
            gameState.PlayerData.EnergyBars = GetMaxEnergy();
        }

        /// <summary>
        /// Sets energy to zero and restarts the restore timer from now.
        /// </summary>
        private void ClearEnergy(DateTime now)
        {
            UpdateEnergyParams(0, now);
        }
        #endregion // Energy

        /// <summary>
        /// Removes pending upgrade timers as well as owned upgrades. The backward loop keeps
        /// RemoveAt from skipping the entry after each removal.
        /// </summary>
        private void RemoveAllUpgrades()
        {
            for (int i = gameState.WatchdogItems.Count - 1; i >= 0; --i)
            {
                var wdItem = gameState.WatchdogItems[i];
                var refItem = reference.Get<EntityRef>(wdItem.Id);
                if (refItem is UpgradeRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                }
            }
            gameState.Inventory.ClearWeaponUpgrades();
            gameState.Inventory.ClearBaseUpgrades();
        }


        /// <summary>
        /// Removes every shield watchdog. If a removed shield was the one setting pvpUnBlockTime,
        /// the unblock time falls back to now, or to the end of the last base attack if that is
        /// later.
        /// </summary>
        private void RemoveAllShields(DateTime curTime)
        {
            for (int i = gameState.WatchdogItems.Count - 1; i >= 0; --i)
            {
                var wdItem = gameState.WatchdogItems[i];
                var refItem = reference.Get<EntityRef>(wdItem.Id);
                if (refItem is ShieldRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                    // A shield expiring at or after the unblock time is taken to be what set it.
                    if (wdItem.ExpirationTime >= gameState.PlayerData.pvpUnBlockTime)
                    {
                        if (curTime < gameState.PlayerData.baseAttackedMaxTimeOfFinish)
                            gameState.PlayerData.pvpUnBlockTime = gameState.PlayerData.baseAttackedMaxTimeOfFinish;
                        else
                            gameState.PlayerData.pvpUnBlockTime = curTime;
                    }
                }
            }
        }


        /// <summary>
        /// Add a shield watchdog for corresponding time and set the pvpUnBlockTime accordingly.
        /// </summary>
        private void AddShield(ShieldRef shield, DateTime startTime)
        {
            // A shield only ever pushes the unblock time later, never earlier.
            var expireTime = startTime.AddSeconds(shield.duration);
            if (gameState.PlayerData.pvpUnBlockTime < expireTime)
            {
                gameState.PlayerData.pvpUnBlockTime = expireTime;
            }
            AddWatchdogItem(shield.id, expireTime);
        }

        /// <summary>
        /// Returns the first equipped weapon of the given type, or null.
        /// </summary>
        public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType)
        {
            foreach (var weaponId in gameState.Inventory.GetEquippedWeaponIds())
            {
                var weaponRef = reference.Find<PlayerWeaponRef>(weaponId);
                Assertion.Check(weaponRef != null);
                if (weaponRef.type == weaponType)
                    return weaponRef;
            }
            return null;
        }

        /// <summary>
        /// Asserts that each owned weapon id exists in the reference.
        /// </summary>
        public List<WeaponRef> GetWeaponItems()
        {
            var result = new List<WeaponRef>();
            foreach (string storedWeaponId in gameState.Inventory.GetAllWeapons())
            {
                PlayerWeaponRef weaponRef  = reference.Find<PlayerWeaponRef>(storedWeaponId);
                Assertion.Check(weaponRef != null, "Can't find weapon reference by id = {0}.", storedWeaponId);
                result.Add(weaponRef);
            }
            return result;
        }

        #region Tricky things
        private void UpdateEnergyParams(int energyBars, DateTime lastEnergyWaistOrRestore)
        {
            gameState.PlayerData.EnergyBars = energyBars;
            gameState.PlayerData.LastEnergyWaistOrRestore = lastEnergyWaistOrRestore;
        }

        /// <summary>
        /// Collectable supply is limited by the free vault space. Example: cap 1000 with 800 held
        /// and 350 supply allows 200. The GetAvailableSupply call also accrues supply into state.
        /// </summary>
        public int GetCollectableSupplyCount(DateTime currentTime)
        {
            int availableSupply = this.GetAvailableSupply(currentTime);

            int canBeCollectedCount = (int)this.GetInitBaseParameter(BaseUpgradeRef.Type.vault_cap) - gameState.Inventory.ThirdCurrency;
            if (canBeCollectedCount > 0)
            {
                return Math.Min(canBeCollectedCount, availableSupply);
            }
            return 0;
        }

        /// <summary>
        /// Supply shrinks by the full requested count, floored at zero, even if AddCurrency clamps
        /// the credit; the value from GetCollectableSupplyCount fits both limits.
        /// </summary>
        public void CollectSupply(int supplyCount)
        {
            if (supplyCount > 0)
            {
                this.AddCurrency(supplyCount, CountableItem.Type.tc, CurrencySource.SUPPLY);
                gameState.PlayerData.SupplyCount -= Math.Min(supplyCount, gameState.PlayerData.SupplyCount);
            }
        }

        /// <summary>
        /// Accrues supply since the last collection at the base's hourly rate, capped at
        /// supply_cap. Nothing is stored until at least one whole unit has built up.
        /// </summary>
        public int GetAvailableSupply(DateTime current)
        {
            long deltaTime = (long)(current - gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;
            // 3,600,000 milliseconds per hour converts the hourly rate to a per-millisecond rate.
            float rateTcPerMillisecond = GetInitBaseParameter(BaseUpgradeRef.Type.tc_generation_per_hour) / 3600000F;
            if (deltaTime * rateTcPerMillisecond > 1)
            {
                float newSupplyCount = gameState.PlayerData.SupplyCount + deltaTime * rateTcPerMillisecond;
                gameState.PlayerData.SupplyCount = Math.Min((int)newSupplyCount, (int)GetInitBaseParameter(BaseUpgradeRef.Type.supply_cap));
                // The timestamp is moved back by the time not yet used for a whole unit. Example:
                // 60 per hour is one unit per 60000 ms, so 150000 ms adds 2 units and leaves 30000
                // ms of progress.
                gameState.PlayerData.LastTimeOfCollectSupply = current - new TimeSpan(0, 0, 0, 0, (int)Math.Round(deltaTime % (1f/rateTcPerMillisecond)));
            }

            return gameState.PlayerData.SupplyCount;
        }

        /// <summary>
        /// Returns the share of the vault that can be stolen at the player's current base tier.
        /// </summary>
        private float GetStolenPercentVault()
        {
            var currBaseTier = RefUtils.GetInitBaseTier(this.reference, this.gameState.Inventory.GetBaseUpgrades());
            var prc = this.reference.GetAll<BaseInfoRef>().Find(b => b.tier == currBaseTier);
            return prc.steal_from_vault;
        }

        /// <summary>
        /// Same tier lookup as the vault share, for supply.
        /// </summary>
        private float GetStolenPercentSupply()
        {
            var currBaseTier = RefUtils.GetInitBaseTier(this.reference, this.gameState.Inventory.GetBaseUpgrades());
            var prc = this.reference.GetAll<BaseInfoRef>().Find(b => b.tier == currBaseTier);
            return prc.steal_from_supply;
        }

        /// <summary>
        /// Reads a base parameter for the player's current base tier and upgrades; asking for the
        /// tier itself returns the tier number.
        /// </summary>
        public float GetInitBaseParameter(BaseUpgradeRef.Type paramType)
        {
            var tier = RefUtils.GetInitBaseTier(this.reference, this.gameState.Inventory.GetBaseUpgrades());

            if (paramType == BaseUpgradeRef.Type.tier)
                return tier;

            return RefUtils.GetInitBaseParameter(this.reference, paramType, tier, this.gameState.Inventory.GetBaseUpgrades());
        }
        #endregion //Tricky things

        /// <summary>
        /// One weapon per type: the equipped weapon of the same type is unequipped first. Nothing
        /// happens when the inventory refuses the equip.
        /// </summary>
        public void EquipWeapon(string id)
        {
            if (gameState.Inventory.CanWeaponBeEquipped(id))
            {
                var weaponRef = reference.Find<PlayerWeaponRef>(id);
                Assertion.Check(weaponRef != null);
                var weaponType = weaponRef.type;
                var equippedWeaponRef = GetEquippedWeaponByType(weaponType);
                if (equippedWeaponRef != null)
                    gameState.Inventory.UnequipWeapon(equippedWeaponRef.id);
                gameState.Inventory.EquipWeapon(id);

                this._callbackReceiver.OnEquipItem(id);
            }
        }

        #region PVP BRACKET
        /// <summary>
        /// Settles a finished event for a given final place. Ranks below 1 change nothing and
        /// return null.
        /// </summary>
        public PVPEventRewardRef PVPEventFinished(long rank, string eventName, string bracketId, DateTime now)
        {
            if (rank < 1)
                return null;

            var pvpRef = reference.Get<PVPEventRef>(eventName);

            Assertion.Check(pvpRef != null, "Can't finish event with name {0}!", eventName);
            if (pvpRef.eventType == PVPEventRef.EventType.PVPEvent)
            {
                // Name and AP of the finished regular event are kept because bracket selection for
                // the next event reads them.
                gameState.PlayerData.LastFinishedEventName = eventName;
                gameState.PlayerData.APInLastFinishedEvent = gameState.AP;

                // Reset player event points at the end of the event.
                gameState.AP = 0;
                gameState.consecutiveWins = 0;
            }
            else if (pvpRef.eventType == PVPEventRef.EventType.PVPBracketEvent)
            {
                // Bracket events only reset their own points.
                gameState.bracketEventPoints = 0;
            }

            PVPEventRewardRef reward = GetRewardForPlace(eventName, bracketId, rank);
            if (reward != null)
            {
                GiveReward(reward, now);
            }

            return reward;
        }

        /// <summary>
        /// Regular events use their own reward list; bracket events use the rewards of the given
        /// bracket, or an empty list when the bracket is missing or unknown.
        /// </summary>
        public List<PVPEventRewardRef> GetRewardsForEvent(string eventId, string bracketId)
        {
            var pvpRef = reference.Get<PVPEventRef>(eventId);
            if (pvpRef.eventType != PVPEventRef.EventType.PVPBracketEvent)
                return pvpRef.rewards;

            if (!string.IsNullOrEmpty(bracketId))
            {
                var bracketRef = reference.Get<PVPEventBracketRef>(bracketId);
                if (bracketRef != null)
                {
                    return bracketRef.rewards;
                }
            }
            return new List<PVPEventRewardRef>();
        }

        /// <summary>
        /// Stores the opponent and mail ids for the brag data.
        /// </summary>
        public void SetBragData(string opponentId, string mailId)
        {
            gameState.BragData.opponentId = opponentId;
            gameState.BragData.mailId = mailId;
        }

        public void ResetBragData()
        {
            gameState.BragData.Reset();
        }

        /// <summary>
        /// Place ranges are inclusive: place_from 2 and place_to 5 cover places 2 to 5. The first
        /// matching reward is returned, or null.
        /// </summary>
        public PVPEventRewardRef GetRewardForPlace(string eventId, string bracketId, long place)
        {
            return this.GetRewardsForEvent(eventId, bracketId).Find(reward => reward.place_from <= place && reward.place_to >= place);
        }

        private List<PVPEventRewardRef> GetRewardsForParticipating(string eventId, string bracketId, long scorePrev, long scoreCurrent)
        {
            // Score thresholds in (scorePrev, scoreCurrent] count. Example: thresholds 100, 200
            // and 300 with a move from 150 to 300 give 200 and 300; an unchanged score gives none.
            return this.GetRewardsForEvent(eventId, bracketId).FindAll(reward => reward.score > scorePrev && reward.score <= scoreCurrent);
        }
        #endregion PVP BRACKET


        #region Drones Tutorial
        /// <summary>
        /// Resets the drone tutorial: unequips the drone, removes all drones and crafting parts,
        /// then grants exactly the ingredients of the tutorial drone's recipe.
        /// </summary>
        private void PrepareDroneTutorial()
        {
            gameState.Inventory.UnequipDrone();

            gameState.Inventory.RemoveAllCountableItemsOfType<InventoryDroneRef>(reference);
            gameState.Inventory.RemoveAllCountableItemsOfType<CraftPartRef>(reference);

            var recipe = GetDroneTutorialStoreItemRef().craftRecipe;
            foreach (var ingredientRef in recipe.ingredients)
            {
                gameState.Inventory.AddCountableItem(ingredientRef.craftPartId, ingredientRef.amount);
            }

            gameState.DroneTutorialCompleted = false;
        }

        /// <summary>
        /// The tutorial drone's store item id comes from the tutorial_drone_id setting.
        /// </summary>
        public StoreItemRef GetDroneTutorialStoreItemRef()
        {
            var storeItemString = RefUtils.GetString(reference, "tutorial_drone_id");
            return this.reference.Get<StoreItemRef>(storeItemString);
        }

        /// <summary>
        /// Crafts and equips the tutorial drone without checking ingredients, since
        /// PrepareDroneTutorial supplied them. The equip does not notify the callback receiver.
        /// </summary>
        public void CompleteDroneTutorial()
        {
            StoreItemRef storeItem = GetDroneTutorialStoreItemRef();
            ConsumeIngredients(storeItem.craftRecipe);
            AddStoreItemGeneric(storeItem, false);

            gameState.Inventory.EquipDrone(storeItem.Get_item_id());
            Env.gameAnalytics.ECO__EQUIP_DRONE(Env.play.reference.Get<InventoryDroneRef>(storeItem.Get_item_id()));
            gameState.DroneTutorialCompleted = true;
        }
        #endregion Drones Tutorial

        #region Watchdog
        /// <summary>
        /// Appends a timer without removing older entries for the same id; GetWatchdogItem returns
        /// the first match.
        /// </summary>
        public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
        {
            // SpecifyKind only relabels the value as UTC and does not convert it, so callers pass
            // UTC times.
            expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);

            this.gameState.WatchdogItems.Add(new WatchdogItem { Id = itemId, ExpirationTime = expirationTimeUtc });
            this._callbackReceiver.OnAddWatchdogItem(itemId);
        }

        /// <summary>
        /// Removes every watchdog with this id.
        /// </summary>
        public void RemoveWatchdogItems(string itemId)
        {
            this.gameState.WatchdogItems.RemoveAll(w => w.Id == itemId);
        }

        public WatchdogItem GetWatchdogItem(string itemId)
        {
            return this.gameState.WatchdogItems.Find((wdi) => wdi.Id == itemId);
        }
        #endregion // Watchdog

        /// <summary>
        /// The refill price is the effective hc price of the matching energy store item.
        /// </summary>
        public int GetRefillEnergyPrice(bool full)
        {
            return GetPrice( GetRefillEnergyItem(full), CountableItem.Type.hc);
        }

        /// <summary>
        /// Finding a PVP opponent costs more with each consecutive search, and the last list entry
        /// is reused after that. Example: prices [0, 10, 20] with 5 searches give 20. It is free
        /// while the tutorial makes PVP free.
        /// </summary>
        public int GetPvpFindPrice()
        {
            if (gameState.TutorialData.PVPIsFree())
                return 0;

            var pvpFindPrices = GetPlayerLevelRef().pvp_find_prices_int;
            var count = gameState.consecutivePvpFinds;
            if (count >= pvpFindPrices.Count)
                count = pvpFindPrices.Count - 1;

            return pvpFindPrices[count];
        }

        /// <summary>
        /// The currency type comes from the pvp_find_currency setting.
        /// </summary>
        public CountableItem.Type GetPvpFindCurrency()
        {
            return CountableItem.fromString(RefUtils.GetString(reference, "pvp_find_currency"));
        }


        /// <summary>
        /// The refill item must reference the recharger entity and be in the "energy" category; the
        /// first match is used.
        /// </summary>
        public StoreItemRef GetRefillEnergyItem(bool full)
        {
            string itemId = CountableItem.id(full ? CountableItem.Type.full_energy_recharger : CountableItem.Type.one_energy_recharger);
            var refillItem = this.reference.GetAll<StoreItemRef>().Find(itemRef => itemRef.Get_item_id().Equals(itemId)
                && itemRef.Get_category_id().Equals("energy"));
            Assertion.Check(refillItem != null, "There should be {0}!", itemId);
            return refillItem;
        }

        /// <summary>
        /// Returns the first store item selling this entity, or null.
        /// </summary>
        public StoreItemRef GetStoreItemOf(string id)
        {
            return this.reference.GetAll<StoreItemRef>().Find(itemRef => itemRef.Get_item_id().Equals(id));
        }

        /// <summary>
        /// Max energy is a global setting, not tied to level.
        /// </summary>
        public int GetMaxEnergy()
        {
            return RefUtils.GetInt(reference, "energy_max_bars");
        }

        public int GetEnergy()
        {
            return gameState.PlayerData.EnergyBars;
        }

        public int GetPlayerExp()
        {
            return gameState.PlayerData.Experience;
        }

        /// <summary>
        /// Returns the uncompleted walled-garden bot with the lowest order, or null when every bot
        /// has been beaten. The copy keeps the removals from changing the reference list.
        /// </summary>
        public PVPWalledGardenBotRef GetCurrentWalledGardenBot()
        {
            var botsAvailable = new List<PVPWalledGardenBotRef>(this.reference.GetAll<PVPWalledGardenBotRef>());
            this.gameState.PlayerData.CompletedMissions_02.ForEach(mission =>
            {
                var bot = this.reference.Find<PVPWalledGardenBotRef>(mission.Id);
                if (bot != null)
                {
                    botsAvailable.Remove(bot);
                }
            });

            botsAvailable.Sort((x, y) => x.order.CompareTo(y.order));

            if (botsAvailable.Count > 0)
                return botsAvailable[0];

            return null;
        }

        /// <summary>
        /// Builds a bot opponent with an empty name and no base upgrades.
        /// </summary>
        public OpponentStats CreateWalledGardenOpponent(PVPWalledGardenBotRef botRef)
        {
            var baseData = new OpponentBase()
            {
                UnitSetId = botRef.unit_set_id,
                Upgrades = new List<string>(),
            };

            OpponentStats opponent = new OpponentStats()
            {
                name = string.Empty,
                level = botRef.level,
                victoryPoints = botRef.VP,
                baseData = baseData
            };

            return opponent;
        }

        /// <summary>
        /// The opponent's result mirrors the player's: what the player loses on a loss, the
        /// opponent gets on a win, and the other way round.
        /// </summary>
        public DuelData CreateWalledGardenDuelData(PVPWalledGardenBotRef botRef)
        {
            var rewardWinRef = reference.Get<RewardRef>(botRef.reward_id_win);
            var rewardLooseRef = reference.Get<RewardRef>(botRef.reward_id_lose);

            var duelData = new DuelData
            {
                opponentRoomSetId = botRef.room_set_id,
                resultSelf = new DuelResultData()
                {
                    victoryPointsOnWin = rewardWinRef.vp,
                    victoryPointsOnLose = rewardLooseRef.vp,
                    tcVaultRewardWin = rewardWinRef.tc,
                },
                resultOpponent = new DuelResultData()
                {
                    victoryPointsOnWin = rewardLooseRef.vp,
                    victoryPointsOnLose = rewardWinRef.vp,
                },
            };

            return duelData;
        }

        /// <summary>
        /// Matches a drone entry by its link id and level; null when none matches.
        /// </summary>
        public DroneRef GetDroneForLevel(string droneId, int sentryGunLevel)
        {
            var dronesRefs = reference.GetAll<DroneRef>();
            return dronesRefs.Find(d => d.drone_link == droneId && d.level == sentryGunLevel);
        }

        /// <summary>
        /// Pays the rebate through AddCurrency, so the vault cap can clamp it, while count and
        /// rebate are always cleared.
        /// </summary>
        public void ConsumeLostDronesRebate()
        {
            AddCurrency(this.gameState.LostDronesRebateTC, CountableItem.Type.tc, CurrencySource.GAME);
            this.gameState.LostDronesCount = 0;
            this.gameState.LostDronesRebateTC = 0;
        }

        #region CVA
        /// <summary>
        /// Picks a video offer for the active mission's result. Bot missions and missions with
        /// block_cva get none.
        /// </summary>
        public CVAOfferRef GetCVAOffer(bool win)
        {
            var missionRef = reference.Find<MissionRef>(gameState.ActiveMissionID);
            if(missionRef != null && reference.Find<PVPWalledGardenBotRef>(missionRef.id) == null && !missionRef.block_cva)
            {
                // The map type depends on the primary weapon of the mission's first wave set.
                bool isAssaultMapType = missionRef.room_wave_sets.First().Weapon1 == WeaponType.Assault;
                List<CVAOfferRef> offers = GetAvailableCVAOffersByType(CVAOfferRef.EventType.Mission,
                    win ? CVAOfferRef.MissionResultType.Success : CVAOfferRef.MissionResultType.Fail, CVAOfferRef.EnergyEventType.None,
                    (int)CVAOfferRef.MissionMapType.PVE | (isAssaultMapType ? (int)CVAOfferRef.MissionMapType.PVEShort : (int)CVAOfferRef.MissionMapType.PVELong), 
                    missionRef.mission_type.ToString());
                if(offers.Count > 0)
                {
                    return offers.First();
                }
            }
            return null;
        }

        /// <summary>
        /// After a duel, an out-of-energy offer comes first: the full-loss offer until it has been
        /// viewed, then the every-time offer. Otherwise it picks a mission-result offer using the
        /// opponent base's map. None are offered during the tutorial.
        /// </summary>
        public CVAOfferRef GetCVAPVPOffer(bool win)
        {
            if (gameState.TutorialData.InProgress())
                return null;

            if (gameState.PlayerData.EnergyBars == 0)
            {
                List<CVAOfferRef> offers = GetAvailableCVAOffersByType(CVAOfferRef.EventType.Energy,
                    CVAOfferRef.MissionResultType.None, gameState.isFullEngergyCVAViewed ? CVAOfferRef.EnergyEventType.EveryTime : CVAOfferRef.EnergyEventType.FullLost,
                    1, MissionType.pvp.ToString());
                if (offers.Count > 0)
                {
                    return offers.First();
                }
            }

            // Needs ActiveDuelData, which FinishDuel clears only after this call.
            var opponentBaseRef = reference.Get<BaseRoomSetRef>(gameState.ActiveDuelData.opponentRoomSetId);
            bool isAssaultMapType = opponentBaseRef.roomSets.First().Weapon1 == WeaponType.Assault;
            List<CVAOfferRef> missionOffers = GetAvailableCVAOffersByType(CVAOfferRef.EventType.Mission,
                win ? CVAOfferRef.MissionResultType.Success : CVAOfferRef.MissionResultType.Fail, CVAOfferRef.EnergyEventType.None,
                16 | (isAssaultMapType ? 64 : 32), 
                MissionType.pvp.ToString());
            if (missionOffers.Count > 0)
            {
                return missionOffers.First();
            }
            return null;
        }

        /// <summary>
        /// Offers must match event, energy and result types exactly and share at least one map-type
        /// bit. missionTypes must be empty or contain the mission type as a substring. Offers with
        /// a running watchdog are on cooldown and left out.
        /// </summary>
        public List<CVAOfferRef> GetAvailableCVAOffersByType(CVAOfferRef.EventType eventType,
            CVAOfferRef.MissionResultType missionResultType, CVAOfferRef.EnergyEventType energyType,
            int mapType, string missionType)
        {
            List<CVAOfferRef> data = this.reference.GetAll<CVAOfferRef>();
            return data.FindAll(of => of.eventType == eventType && of.energyEventType == energyType
                && of.missionResult == missionResultType && ((int)of.mapType & mapType) != 0
                && (string.IsNullOrEmpty(of.missionTypes) || of.missionTypes.Contains(missionType))
                && GetWatchdogItem(of.id) == null);
        }

        public string GetCVAOfferIdByAdcolonyZoneId(string zoneId)
        {
            // Offer zone ids are setting keys resolved through RefUtils.GetString before
            // comparing; an empty string means no offer matched.
            CVAOfferRef data = this.reference.GetAll<CVAOfferRef>().Find(of => of.adColonyZoneIds.Any(s => RefUtils.GetString(this.reference, s) == zoneId));
            return data != null ? data.id : string.Empty;
        }

        /// <summary>
        /// Double-reward offers pay out for the most recently saved mission. Every other offer type
        /// grants its linked reward.
        /// </summary>
        public void GetCVAOfferReward(string offerId, DateTime now)
        {
            CVAOfferRef cvaRef = this.reference.Find<CVAOfferRef>(offerId);

            if (cvaRef != null)
            {
                if (cvaRef.eventType != CVAOfferRef.EventType.MissionDoubleReward)
                {
                    RewardRef reward = this.reference.Find<RewardRef>(cvaRef.rewardItemId);
                    if (reward != null)
                    {
                        GiveReward(reward, now);
                    }
                }
                else
                {
                    if (gameState.doubleRewardCVAMissions.Count > 0)
                    {
                        GiveCVADoubleMissionReward(gameState.doubleRewardCVAMissions[gameState.doubleRewardCVAMissions.Count - 1]);
                    }
                }
            }
        }

        public CVAOfferRef GetDoubleMissionRewardCVAOffer(string missionId)
        {
            MissionRef missionRef = this.reference.Get<MissionRef>(missionId);
            if(missionRef != null && this.reference.Find<PVPWalledGardenBotRef>(missionRef.id) == null 
                && !missionRef.block_cva)
            {
                // Only offers that follow a successful mission qualify.
                List<CVAOfferRef> data = GetAvailableCVAOffersByType(CVAOfferRef.EventType.MissionDoubleReward, CVAOfferRef.MissionResultType.Success, 
                    CVAOfferRef.EnergyEventType.None, 1, missionRef.mission_type.ToString());
                return data != null && data.Count > 0 ? data[0] : null;
            }
            return null;
        }

        /// <summary>
        /// Only the mission just played, and only when completed, can be saved for a double reward.
        /// A positive period starts a cooldown watchdog for the offer.
        /// </summary>
        public bool SaveDoubleRewardCVAMission(string missionId, DateTime completeTime)
        {
            if(gameState.LastPlayedMissionID == missionId && IsMissionCompleted(missionId))
            {
                CVAOfferRef cvaRef = GetDoubleMissionRewardCVAOffer(missionId);
                if (cvaRef != null)
                {
                    if (cvaRef.periodInHours > 0)
                    {
                        AddWatchdogItem(cvaRef.id, completeTime.AddHours(cvaRef.periodInHours));
                    }
                    gameState.doubleRewardCVAMissions.Add(missionId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pays the mission's win currencies again, tagged as a double reward, without experience
        /// or items. A mission not in the saved list does nothing. It is removed from the list even
        /// when block_cva stops the payout.
        /// </summary>
        public void GiveCVADoubleMissionReward(string missionId)
        {
            if(gameState.doubleRewardCVAMissions != null && gameState.doubleRewardCVAMissions.Contains(missionId) == false)
            {
                return;
            }
            MissionRef missionRef = this.reference.Find<MissionRef>(missionId);
            if(missionRef != null && !missionRef.block_cva)
            {
                LoggerSingleton<Logger>.Info("Got cva double reward for mission: ", missionId);
                RewardRef reward = this.reference.Find<RewardRef>(missionRef.reward_id_win);
                if (reward != null)
                {
                    AddCurrency(reward.sc, CountableItem.Type.sc, CurrencySource.CVA_MISSION_DOUBLE_REWARD);
                    AddCurrency(reward.hc, CountableItem.Type.hc, CurrencySource.CVA_MISSION_DOUBLE_REWARD);
                    AddCurrency(reward.tc, CountableItem.Type.tc, CurrencySource.CVA_MISSION_DOUBLE_REWARD);
                }
            }
            gameState.doubleRewardCVAMissions.Remove(missionId);
        }
        #endregion // CVA

        #region Conversion
        /// <summary>
        /// A conversion curve needs at least two points to interpolate.
        /// </summary>
        public bool IsConvertionAvailable(ConversionRef.Type fromType, ConversionRef.Type toType, int val)
        {
            ConversionRef convRef = GetConversionRef(fromType, toType);
            return convRef != null && convRef.points.Count > 1;
        }

        /// <summary>
        /// Converts by linear interpolation on the configured curve, rounded up. The segment ends
        /// at the first point whose value exceeds val; past the last point the last segment is
        /// extended. Example: points 100→1 and 1000→5 give 550→3 and 560→4.
        /// </summary>
        public int GetConvertedValue(ConversionRef.Type fromType, ConversionRef.Type toType, int val)
        {
            Assertion.Check(IsConvertionAvailable(fromType, toType, val));

            ConversionRef convRef = GetConversionRef(fromType, toType);
            ConversionRef.Point left = null;
            ConversionRef.Point right = new ConversionRef.Point();
            for (int i = 0; i < convRef.points.Count; ++i)
            {
                left = right;
                right = convRef.points[i];
                if (right.value > val)
                    break;
            }
            // The cast to float keeps the slope from being cut by integer division before
            // multiplying.
            int zenmetorResult = (int)Math.Ceiling((float)(right.result - left.result) / (right.value - left.value) * (val - left.value) + left.result);
            return zenmetorResult;
        }

        /// <summary>
        /// Returns the first curve for this pair of currency types, or null.
        /// </summary>
        private ConversionRef GetConversionRef(ConversionRef.Type fromType, ConversionRef.Type toType)
        {
            return reference.GetAll<ConversionRef>().Find(r => r.from_type == fromType && r.to_type == toType);
        }
        #endregion //Conversion
    }
}
