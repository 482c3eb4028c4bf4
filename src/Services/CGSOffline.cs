/*
 * Answers game-server commands locally. Each SendCmd_ override builds its reply in memory from
 * Env.play's rules, reference data and fixed sample values, then hands it to onResponse through
 * LangUtils.InvokeEvent. Most commands also write Env.play.rules.gameState as JSON to
 * offline_progress.json through SaveOfflineGame, and the load and startSession commands read it
 * back through LoadOfflineGame, so that file is the state carried between calls. Some replies are
 * deferred by an ActionSequence, either directly or through SimulateDelay, and those commands save
 * inside the deferred step. Update prunes expired LockData entries from _locks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Services
{
    /// <summary>
    /// SaveOfflineGame reads the live state at the moment it is called. So where a command saves
    /// before replying, the file holds the state from before the reply handler ran. Where it saves
    /// after replying, the file includes any change the handler made to Env.play.rules.gameState.
    /// </summary>
    public class CGSOffline : CGS
    {
        public CGSOffline() { }

        /// <summary>
        /// Serializes the given state, or the live Env.play.rules.gameState when none is passed,
        /// encodes it as UTF-8 and writes it under the fixed name offline_progress.json. Passing a
        /// state lets a caller persist a copy other than the live one, as
        /// SendCmd_buyAndOpenMysteryBox does with its clone.
        /// </summary>
        public void SaveOfflineGame(GameState state = null)
        {
            var serializedState = JSONCodec.Encode(state ?? Env.play.rules.gameState, true);
            var bytes = System.Text.Encoding.UTF8.GetBytes(serializedState);
            StorageManager.Write("offline_progress.json", bytes);
        }

        /// <summary>
        /// Rebuilds the state from offline_progress.json. A failure anywhere in reading, UTF-8
        /// decoding, JSON decoding or the null-value repair is caught and logged. The result is
        /// then replaced by GameStateFactory.CreateInitial, built from Env.play.reference.
        /// </summary>
        public GameState LoadOfflineGame()
        {
            GameState state = null;
            try
            {
                var encodedState = System.Text.Encoding.UTF8.GetString(StorageManager.Read("offline_progress.json"));
                state = JSONCodec.Decode<GameState>(encodedState);
                GameStateUtils.CheckAndFixNullValues(state);
            }
            catch (Exception)
            {
                Debug.LogError("Exception reading local save, assigning initial game state.");
                state = GameStateFactory.CreateInitial(Env.play.reference);
            }

            // The event name is overwritten on every load, whether the state came from the file or
            // from CreateInitial, so a saved value for it never survives a reload.
            state.PlayerData.CurrentEventName = "test_event01";
            return state;
        }


        /// <summary>
        /// Replies with a state freshly reread from disk rather than the live
        /// Env.play.rules.gameState, plus one sample leaderboard window. Each DateTime.UtcNow is
        /// read separately, so serverTime, lastLeaderboardSync and the window start can differ by a
        /// few ticks. The window end is another read plus one hour, so it lands about one hour
        /// after start.
        /// </summary>
        public override void SendCmd_load(Zenmetor.ContractKiller3.Game.Server.Cmd_load.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_load.Response> onResponse)
        {
            var sampleLeaderboard = "TopScoreVP";
            // The reply is built inside the ActionCall lambda, so LoadOfflineGame runs when the
            // sequence executes that step, not when this method builds the sequence.
            new ActionSequence(
                new ActionCall(() =>
                    {
                        LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_load.Response()
                        {
                            data = LoadOfflineGame(),
                            serverTime = DateTime.UtcNow,
                            lastLeaderboardSync = DateTime.UtcNow,
                            activeLeaderboards = new List<LeaderboardInfo>()
                                {
                                    new LeaderboardInfo()
                                    {
                                        start = DateTime.UtcNow,
                                        end = DateTime.UtcNow + new TimeSpan(1, 0, 0),
                                        leaderboard = sampleLeaderboard,
                                        leaderboardTelbeToName = sampleLeaderboard
                                    }
                                }
                        });


                    })
            ).Start();
        }

        /// <summary>
        /// Same reply shape as SendCmd_load: the state is reread from offline_progress.json rather
        /// than taken from memory, and nothing is saved, so starting a session leaves the file as
        /// it was.
        /// </summary>
        public override void SendCmd_startSession(Zenmetor.ContractKiller3.Game.Server.Cmd_startSession.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_startSession.Response> onResponse)
        {
            var sampleLeaderboard = "TopScoreVP";

            new ActionSequence(
                   new ActionCall(() =>
                   {
                       LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_startSession.Response()
                       {
                           data = LoadOfflineGame(),
                           serverTime = DateTime.UtcNow,
                           lastLeaderboardSync = DateTime.UtcNow,
                           activeLeaderboards = new List<LeaderboardInfo>()
                                {
                                    new LeaderboardInfo()
                                    {
                                        start = DateTime.UtcNow,
                                        end = DateTime.UtcNow + new TimeSpan(1, 0, 0),
                                        leaderboard = sampleLeaderboard,
                                        leaderboardTelbeToName = sampleLeaderboard
                                    }
                                }
                       });
                   })
           ).Start();
        }

        /// <summary>
        /// Persists the current state, then replies with a default-constructed Response whose
        /// fields are left unset.
        /// </summary>
        public override void SendCmd_validateIAP(string productId, string transactionId, Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Response());
        }

        /// <summary>
        /// The cheat commands and SendCmd_startMission share one pattern: save the live state
        /// first, then reply with a default-constructed Response. Any change the reply handler
        /// makes reaches disk only at a later save.
        /// </summary>
        public override void SendCmd_cheat(Zenmetor.ContractKiller3.Game.Server.Cmd_cheat.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_cheat.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_cheat.Response());
        }

        public override void SendCmd_cheatChangeMaxOpponentsCount(Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeMaxOpponentsCount.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeMaxOpponentsCount.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeMaxOpponentsCount.Response());
        }

        public override void SendCmd_cheatChangeBlockingTime(Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeBlockingTime.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeBlockingTime.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_cheatChangeBlockingTime.Response());
        }

        public override void SendCmd_cheatFindOpponents(Zenmetor.ContractKiller3.Game.Server.Cmd_cheatFindOpponents.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_cheatFindOpponents.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_cheatFindOpponents.Response());
        }

        public override void SendCmd_startMission(Zenmetor.ContractKiller3.Game.Server.Cmd_startMission.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_startMission.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_startMission.Response());
        }

        /// <summary>
        /// Apart from the win flag, the reply is built from the mission in
        /// gameState.ActiveMissionID rather than from args. Drop ids are collected in the order
        /// GetDropForMission returns them. The reward id is the id of whatever GetRewardsForMission
        /// returns for that MissionRef and flag.
        /// </summary>
        public override void SendCmd_finishMission(Zenmetor.ContractKiller3.Game.Server.Cmd_finishMission.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_finishMission.Response> onResponse)
        {
            var drop = new List<string>();
            Env.play.rules.GetDropForMission(args.result.win, Env.play.rules.gameState.ActiveMissionID).ForEach(dr_it => { drop.Add(dr_it.id); });

            LangUtils.InvokeEvent(onResponse,new Zenmetor.ContractKiller3.Game.Server.Cmd_finishMission.Response()
            {
                win = args.result.win,
                rewardId = Env.play.rules.GetRewardsForMission(Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.ActiveMissionID), args.result.win).id,
                dropped_store_items = drop,
                serverTime = DateTime.UtcNow
            });
            // Saving after the reply means the file includes any change the response handler made
            // to the live state.
            SaveOfflineGame();
        }

        /// <summary>
        /// Signals the caller with no payload once SimulateDelay(1f) fires, and only then saves, so
        /// the save is deferred too.
        /// </summary>
        public override void SendCmd_findWGOpponent(Action onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse);
                SaveOfflineGame();
            });
        }

        /// <summary>
        /// Each reply carries a newly built but identical canned opponent from
        /// CreateFindOpponentResponse. It is delivered after SimulateDelay(1f), and the save
        /// follows the reply inside the same deferred step.
        /// </summary>
        public override void SendCmd_findOpponent(Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, CreateFindOpponentResponse());
                SaveOfflineGame();
            });
        }

        /// <summary>
        /// Replies at once with a default-constructed Response, then saves.
        /// </summary>
        public override void SendCmd_startDuel(Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Response> onResponse)
        {
            Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Response response = new Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Response();
            LangUtils.InvokeEvent(onResponse, response);
            SaveOfflineGame();
        }

        /// <summary>
        /// Rewards depend only on the win flag and gameState.IsDuelAllIn. On a win, Experience,
        /// SoftCurrency, both ThirdCurrency fields and AP are each 10 times the multiplier, cast to
        /// int and so truncated. A multiplier of 1.5 gives 15, and 1.25 gives 12 (12.5 cut down).
        /// On a loss each is 1 whatever the multiplier. VictoryPoints come from the reference key
        /// vp_win or vp_lose and ignore the multiplier.
        /// </summary>
        public override void SendCmd_finishDuel(Zenmetor.ContractKiller3.Game.Server.Cmd_finishDuel.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_finishDuel.Response> onResponse)
        {
            var drop = new List<string>();
            Env.play.rules.GetDropForDuel(args.result.win).ForEach(dr_it => { drop.Add(dr_it.id); });
            // The multiplier is read from reference data only for all-in duels; otherwise it stays
            // 1, so a normal win yields 10 of each scaled reward.
            float rewardMultiplier = Env.play.rules.gameState.IsDuelAllIn ? RefUtils.GetFloat(Env.play.reference, "all_in_pvp_reward_multiplier") : 1f;
            LangUtils.InvokeEvent(onResponse,new Zenmetor.ContractKiller3.Game.Server.Cmd_finishDuel.Response
            {
                reward = new RewardData()
                {
                    Win = args.result.win,
                    Experience = args.result.win ? (int) (10 * rewardMultiplier) : 1,
                    SoftCurrency = args.result.win ? (int) (10 * rewardMultiplier) : 1,
                    ThirdCurrencyVault = args.result.win ? (int) (10 * rewardMultiplier) : 1,
                    ThirdCurrencySupply = args.result.win ? (int) (10 * rewardMultiplier) : 1,
                    VictoryPoints = RefUtils.GetInt(Env.play.reference, args.result.win ? "vp_win" : "vp_lose"),
                    AP =args.result.win ? (int) (10 * rewardMultiplier) : 1
                },
                mailId = "mail1",
                serverTime = DateTime.UtcNow,
                dropped_store_items = drop
            });
            SaveOfflineGame();
        }

        /// <summary>
        /// Both upgrade purchase commands reply with only serverTime set, then save.
        /// </summary>
        public override void SendCmd_buyWeaponUpgrade(Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeaponUpgrade.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeaponUpgrade.Response> onResponse)
        {
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeaponUpgrade.Response(){serverTime = DateTime.UtcNow} );
            SaveOfflineGame();
        }

        public override void SendCmd_buyBaseUpgrade(Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUpgrade.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUpgrade.Response> onResponse)
        {
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUpgrade.Response(){serverTime = DateTime.UtcNow} );
            SaveOfflineGame();
        }

        /// <summary>
        /// Saves first, then answers "OK" or "Error" from CanBeBought, which receives the item id,
        /// currency type, currency amount and Env.serverTime.UtcNow. Because the save comes before
        /// the check and the reply, the file holds the state from before this purchase.
        /// SendCmd_buyBaseUnitSet, buyCountable, buyItemPack, buyArmor and buyRegionUnlock repeat
        /// this pattern exactly.
        /// </summary>
        public override void SendCmd_buyWeapon(Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeapon.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeapon.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeapon.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeapon.Response() {result = "Error"});
        }

        public override void SendCmd_buyBaseUnitSet(Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUnitSet.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUnitSet.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUnitSet.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyBaseUnitSet.Response() {result = "Error"});
        }

        public override void SendCmd_buyCountable(Zenmetor.ContractKiller3.Game.Server.Cmd_buyCountable.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyCountable.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyCountable.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyCountable.Response() {result = "Error"});
        }

        public override void SendCmd_buyItemPack(Zenmetor.ContractKiller3.Game.Server.Cmd_buyItemPack.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyItemPack.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyItemPack.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyItemPack.Response() {result = "Error"});
        }

        public override void SendCmd_buyArmor(Zenmetor.ContractKiller3.Game.Server.Cmd_buyArmor.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyArmor.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyArmor.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyArmor.Response() {result = "Error"});
        }
        /// <summary>
        /// Saves, then always answers "OK".
        /// </summary>
        public override void SendCmd_equipItem(Zenmetor.ContractKiller3.Game.Server.Cmd_equipItem.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_equipItem.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_equipItem.Response(){result = "OK"});
        }

        /// <summary>
        /// Draws the box's contents, grants them to a cloned state, saves that clone, and replies
        /// with the drawn store-item ids after SimulateDelay(1f).
        /// </summary>
        public override void SendCmd_buyAndOpenMysteryBox(Zenmetor.ContractKiller3.Game.Server.Cmd_buyAndOpenMysteryBox.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyAndOpenMysteryBox.Response> onResponse)
        {
            var box = Env.play.reference.Get<MysteryBoxRef>(args.itemId);
            var drop = new List<string>();
            // One draw per Get_amount(). An amount of 0 or less leaves drop empty, and the clone
            // is then saved unchanged.
            for (int i = 0; i < box.Get_amount(); i++)
            {
                // Only entries whose store item maps to an item_id that Env.play.rules.CanBeAdded
                // accepts take part in the draw. The filter is built afresh on every iteration.
                var resultBoxConfig = box.items.Where(x => Env.play.rules.CanBeAdded(Env.play.reference.Get<StoreItemRef>(x.storeItemId).item_id));
                // The weight map is keyed by storeItemId, e.g. {a: 3, b: 1}. ToDictionary throws
                // ArgumentException if two eligible entries share a storeItemId. Each iteration
                // draws independently, so the same id can appear more than once in drop.
                var result = LangUtils.GetRandomByWeights(resultBoxConfig.ToDictionary(x => x.storeItemId, x => x.weight));
                drop.Add(result);
            }
            // the server's state has the drop at once; the client's gets it when the player claims it
            var serverRules = new PlayRules(Env.play.reference, Env.play.CloneState(), new ServerCallbacks());
            drop.ForEach(serverRules.GiveRewardForMysteryBox);
            // A later save with no argument writes the live state to this same file, so these
            // grants persist only if the live state holds them by then.
            SaveOfflineGame(serverRules.gameState);

            // Only the reply is deferred; the save above has already happened when this method
            // returns.
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyAndOpenMysteryBox.Response() {droppedItems = drop});
            });
        }

        /// <summary>
        /// Only persists the current state; onResponse is not invoked here. The same holds in
        /// SendCmd_consumeEnergyItem, SendCmd_setGameSettings and
        /// SendCmd_ratedOrDeniedButtonPressed.
        /// </summary>
        public override void SendCmd_unlockRepeatableMissionsSet(Zenmetor.ContractKiller3.Game.Server.Cmd_unlockRepeatableMissionsSet.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_unlockRepeatableMissionsSet.Response> onResponse)
        {
            SaveOfflineGame();
        }

        public override void SendCmd_consumeEnergyItem(Zenmetor.ContractKiller3.Game.Server.Cmd_consumeEnergyItem.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_consumeEnergyItem.Response> onResponse)
        {
            SaveOfflineGame();
        }

        /// <summary>
        /// Answers "OK" at once, then saves.
        /// </summary>
        public override void SendCmd_craftItem(Zenmetor.ContractKiller3.Game.Server.Cmd_craftItem.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_craftItem.Response> onResponse)
        {
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_craftItem.Response() {result = "OK"});
            SaveOfflineGame();
        }

        /// <summary>
        /// Unlike load and startSession, this sample leaderboard reply sits behind an
        /// ActionDelayRealtimeSec(1) step, carries no game state and saves nothing.
        /// </summary>
        public override void SendCmd_leaderboardsSync(Zenmetor.ContractKiller3.Game.Server.Cmd_leaderboardsSync.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_leaderboardsSync.Response> onResponse)
        {
            var sampleLeaderboard = "TopScoreVP";

            new ActionSequence(
               new ActionDelayRealtimeSec(1),
               new ActionCall(() =>
               {
                   LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_leaderboardsSync.Response()
                   {
                       lastLeaderboardSync = DateTime.UtcNow,
                       activeLeaderboards = new List<LeaderboardInfo>()
                            {
                                new LeaderboardInfo()
                                {
                                    start = DateTime.UtcNow,
                                    end = DateTime.UtcNow + new TimeSpan(1, 0, 0),
                                    leaderboard = sampleLeaderboard,
                                    leaderboardTelbeToName = sampleLeaderboard
                                }
                            }
                   });
               })
           ).Start();
        }

        public override void SendCmd_setGameSettings(Zenmetor.ContractKiller3.Game.Server.Cmd_setGameSettings.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_setGameSettings.Response> onResponse)
        {
            SaveOfflineGame();
        }

        /// <summary>
        /// Reply, then save, both inside the deferred step.
        /// </summary>
        public override void SendCmd_setTutorialStep(Zenmetor.ContractKiller3.Game.Server.Cmd_setTutorialStep.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_setTutorialStep.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_setTutorialStep.Response() {result = "OK"});
                SaveOfflineGame();
            });
        }

        /// <summary>
        /// Inside the deferred step this saves before replying, the reverse of
        /// SendCmd_setTutorialStep, so the file gets the state as it stood before the reply handler
        /// ran.
        /// </summary>
        public override void SendCmd_processAchievement(Zenmetor.ContractKiller3.Game.Server.Cmd_processAchievement.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_processAchievement.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                SaveOfflineGame();
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_processAchievement.Response() {result = "OK"});
            });
        }

        /// <summary>
        /// Same save-then-reply order as SendCmd_processAchievement.
        /// </summary>
        public override void SendCmd_resetAchievements(Zenmetor.ContractKiller3.Game.Server.Cmd_resetAchievements.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_resetAchievements.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                SaveOfflineGame();
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_resetAchievements.Response() {result = "OK"});
            });
        }

        /// <summary>
        /// Replies with a default-constructed Response after SimulateDelay(1f), then saves.
        /// </summary>
        public override void SendCmd_changeNickname(Zenmetor.ContractKiller3.Game.Server.Cmd_changeNickname.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_changeNickname.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_changeNickname.Response());
                SaveOfflineGame();
            });
        }

        /// <summary>
        /// Only calls Assertion.Fail; onResponse is not invoked. SendCmd_markMailMessagesAsRead
        /// behaves the same way.
        /// </summary>
        public override void SendCmd_checkPartnerCurrency(Zenmetor.ContractKiller3.Game.Server.Cmd_checkPartnerCurrency.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_checkPartnerCurrency.Response> onResponse,
            object domainOfUniqueness, bool isTimeCritical)
        {
            Assertion.Fail("Not supported in offline mode");
        }

        public override void SendCmd_markMailMessagesAsRead(Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead.Response> onResponse)
        {
            Assertion.Fail("Not supported in offline mode");
        }

        public override void SendCmd_ratedOrDeniedButtonPressed(Zenmetor.ContractKiller3.Game.Server.Cmd_ratedOrDeniedButtonPressed.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_ratedOrDeniedButtonPressed.Response> onResponse)
        {
            SaveOfflineGame();
        }

        /// <summary>
        /// Computes the after-collection amounts from the live state; this method itself assigns
        /// nothing to that state. Supply left is SupplyCount minus the collectable amount, floored
        /// at 0, and the vault value is ThirdCurrency plus that amount. With SupplyCount 30,
        /// collectable 12 and ThirdCurrency 100, the reply is 18 and 112. With collectable 40 it is
        /// 0 and 140. lastTimeOfCollectSupply is echoed from the current state.
        /// </summary>
        public override void SendCmd_collectSupply(Zenmetor.ContractKiller3.Game.Server.Cmd_collectSupply.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_collectSupply.Response> onResponse)
        {
            var supplyRest = Env.play.rules.GetCollectableSupplyCount(Env.serverTime.UtcNow);
            var totalSupply = Env.play.rules.gameState.Inventory.ThirdCurrency;
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_collectSupply.Response
            {
                supplyResultValue = Mathf.Max(0,Env.play.rules.gameState.PlayerData.SupplyCount - supplyRest),
                vaultResultValue = totalSupply + supplyRest,
                lastTimeOfCollectSupply = Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply
            });
            SaveOfflineGame();
        }

        /// <summary>
        /// Every requested reward id is reported as verified. ToList copies them into a new list,
        /// and a null rewardIds makes ToList throw ArgumentNullException.
        /// </summary>
        public override void SendCmd_verifyVIPEventReward(Zenmetor.ContractKiller3.Game.Server.Cmd_verifyVIPEventReward.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_verifyVIPEventReward.Response> onResponse)
        {
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_verifyVIPEventReward.Response() {verifiedRewardIds = args.rewardIds.ToList()});
            SaveOfflineGame();
        }

        public override void SendCmd_sendDefenseBragMail(Zenmetor.ContractKiller3.Game.Server.Cmd_sendDefenseBragMail.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_sendDefenseBragMail.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_sendDefenseBragMail.Response() {result = string.Empty});
        }

        /// <summary>
        /// Returns a fixed busLink text and neither reads nor saves game state.
        /// </summary>
        public override void SendCmd_debugGetCgsDetails(Cmd_debugGetCgsDetails.Request.Parameters args, Action<Cmd_debugGetCgsDetails.Response> onResponse)
        {
            LangUtils.InvokeEvent(onResponse, new Cmd_debugGetCgsDetails.Response {busLink = "offline - no host"});
        }

        public override void SendCmd_buyRegionUnlock(Zenmetor.ContractKiller3.Game.Server.Cmd_buyRegionUnlock.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_buyRegionUnlock.Response> onResponse)
        {
            SaveOfflineGame();
            var result = Env.play.rules.CanBeBought(args.itemId, args.currencyType, args.currencyAmount, Env.serverTime.UtcNow);
            if (result) LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyRegionUnlock.Response() {result = "OK"});
            else LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_buyRegionUnlock.Response() {result = "Error"});
        }

        /// <summary>
        /// Saves, then always answers "OK"; SendCmd_saveDoubleCVAMission follows the same order.
        /// </summary>
        public override void SendCmd_unequipDrone(Zenmetor.ContractKiller3.Game.Server.Cmd_unequipDrone.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_unequipDrone.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_unequipDrone.Response() {result = "OK"});
        }

        public override void SendCmd_saveDoubleCVAMission(Zenmetor.ContractKiller3.Game.Server.Cmd_saveDoubleCVAMission.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_saveDoubleCVAMission.Response> onResponse)
        {
            SaveOfflineGame();
            LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_saveDoubleCVAMission.Response() {result = "OK"});
        }

        /// <summary>
        /// Reply, then save, both after SimulateDelay(1f); SendCmd_consumeLostDronesRebate does the
        /// same.
        /// </summary>
        public override void SendCmd_completeDroneTutorial(Zenmetor.ContractKiller3.Game.Server.Cmd_completeDroneTutorial.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_completeDroneTutorial.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_completeDroneTutorial.Response() {result = "OK"});
                SaveOfflineGame();
            });
        }

        public override void SendCmd_consumeLostDronesRebate(Zenmetor.ContractKiller3.Game.Server.Cmd_consumeLostDronesRebate.Request.Parameters args, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_consumeLostDronesRebate.Response> onResponse)
        {
            SimulateDelay(1f, () =>
            {
                LangUtils.InvokeEvent(onResponse, new Zenmetor.ContractKiller3.Game.Server.Cmd_consumeLostDronesRebate.Response(){result = "OK"});
                SaveOfflineGame();
            });
        }

        /// <summary>
        /// Walks _locks backwards so RemoveAt(i) only shifts entries already visited; a forward
        /// loop would skip the element after each removal. Each removed lock is logged through
        /// LockData.ToString.
        /// </summary>
        public override void Update()
        {
            for (int i = _locks.Count - 1; i >= 0; i--)
                if (_locks[i].IsExpired())
                {
                    Debug.Log("Unlocking " + _locks[i] + "...");
                    _locks.RemoveAt(i);
                }
        }

        /// <summary>
        /// A named timed lock measured on Time.realtimeSinceStartup, which keeps advancing while
        /// Time.timeScale is 0, so pausing the game does not stretch it.
        /// </summary>
        private class LockData
        {
            private readonly string _id;
            private readonly float _duration;
            private float _lockStartTime;

            public LockData(string id, float duration)
            {
                _id = id;
                _duration = duration;
                // The clock starts at construction, so the duration counts from when the lock is
                // created.
                _lockStartTime = Time.realtimeSinceStartup;
            }

            public string id { get { return _id; } }

            /// <summary>
            /// Expiry is strictly after start plus duration. A lock started at 100 with duration 5
            /// is still live at exactly 105 and expired just after.
            /// </summary>
            public bool IsExpired()
            {
                return Time.realtimeSinceStartup > _lockStartTime + _duration;
            }

            public override string ToString()
            {
                return "id = " + _id + ", duration = " + _duration;
            }
        }

        /// <summary>
        /// CreateDuelData reads reference data, so Env.play.reference must be loaded before a
        /// find-opponent reply is built.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response CreateFindOpponentResponse()
        {
            Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response response = new Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response()
            {
                opponentStats = CreateOpponentStats(),
                duelData = CreateDuelData()
            };
            return response;
        }

        private static Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response CreateEmptyFindOpponentResponse()
        {
            Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response response = new Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response();
            return response;
        }

        /// <summary>
        /// A fixed level-1 opponent with one weapon, no weapon upgrades and a base from
        /// CreateOpponentBaseData.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.OpponentStats CreateOpponentStats()
        {
            Zenmetor.ContractKiller3.Game.Server.OpponentStats opponentStats = new Zenmetor.ContractKiller3.Game.Server.OpponentStats()
            {
                id = OPPONENT_ID,
                name = OPPONENT_NAME,
                level = 1,
                victoryPoints = 42,
                drone = "inventory_drone_1_3",
                baseData = CreateOpponentBaseData(),
                weapons = new List<string> { "SR_Ranger_338LM" },
                weaponUpgrades = new List<string> { }
            };
            return opponentStats;
        }

        /// <summary>
        /// opponentRoomSetId is the first BaseRoomSetRef in whatever order GetAll yields. First()
        /// throws InvalidOperationException if there are none.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.DuelData CreateDuelData()
        {
            Zenmetor.ContractKiller3.Game.Server.DuelData duelData = new Zenmetor.ContractKiller3.Game.Server.DuelData()
            {
                opponentId = OPPONENT_ID,
                opponentRoomSetId = Env.play.reference.GetAll<BaseRoomSetRef>().First().id,
                resultSelf = CreateDuelResultDataSelf(),
                resultOpponent = CreateDuelResultDataOpponent()
            };
            return duelData;
        }

        /// <summary>
        /// Likewise takes the first BaseUnitSetRef and throws if the reference has none; the
        /// opponent base has an empty upgrade list.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.OpponentBase CreateOpponentBaseData()
        {
            Zenmetor.ContractKiller3.Game.Server.OpponentBase opponentBase = new Zenmetor.ContractKiller3.Game.Server.OpponentBase()
            {
                UnitSetId = Env.play.reference.GetAll<BaseUnitSetRef>().First().id,
                Upgrades = new List<string>() { },
            };
            return opponentBase;
        }

        /// <summary>
        /// Both sides get equal rewards. This returns a new object with the same values as the
        /// opponent's, not a shared instance.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.DuelResultData CreateDuelResultDataSelf()
        {
            return CreateDuelResultDataOpponent();
        }

        /// <summary>
        /// Only the two win rewards are set; every other field keeps its default.
        /// </summary>
        private static Zenmetor.ContractKiller3.Game.Server.DuelResultData CreateDuelResultDataOpponent()
        {
            Zenmetor.ContractKiller3.Game.Server.DuelResultData data = new Zenmetor.ContractKiller3.Game.Server.DuelResultData()
            {
                tcVaultRewardWin = 42,
                tcSupplyRewardWin = 18,
            };
            return data;
        }

        /// <summary>
        /// Picks the win or lose reward id straight from the active mission's MissionRef, without
        /// going through PlayRules.
        /// </summary>
        private static string CreateOfflineMissionReward(bool win)
        {
            string missionId = Env.play.rules.gameState.ActiveMissionID;
            MissionRef mission = Env.play.reference.Get<MissionRef>(missionId);
            return win ? mission.reward_id_win : mission.reward_id_lose;
        }

        /// <summary>
        /// Builds a two-step sequence, an ActionDelayRealtimeSec of the given seconds followed by
        /// the callback, and starts it.
        /// </summary>
        private static void SimulateDelay(float delay, Action onDelayExpired)
        {
            new ActionSequence(
                    new ActionDelayRealtimeSec(delay),
                    new ActionCall(onDelayExpired)
                ).Start();
        }

        /// <summary>
        /// Shared by CreateOpponentStats and CreateDuelData, so the opponent id matches in both
        /// halves of the find-opponent reply.
        /// </summary>
        private const string OPPONENT_ID = "42";
        private const string OPPONENT_NAME = "trololosha";

        /// <summary>
        /// Update removes expired entries; each LockData times itself from its own creation.
        /// </summary>
        private List<LockData> _locks = new List<LockData>();

        // The offline server's rules tell the client nothing.
        class ServerCallbacks : IPlayRulesCallbackReceiver
        {
            public void OnAddWeapon(string itemId) { }
            public void OnAddCountable(string itemId) { }
            public void OnEquipItem(string itemId) { }
            public void OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount) { }
            public void OnAddWatchdogItem(string itemId) { }
        }
    }
}
