/*
 * Turns tutorial progress steps into analytics events. Each Step has one entry in _steps holding
 * an event name and a level number. Process looks up that entry and appends it to a queue. It then
 * logs every queued entry in order and empties the queue, unless runtime analytics are disabled
 * for the current quality setting while gameplay is running. Held-back steps wait for a later
 * Process or TryProcessQueue call. Each payload merges shared Data sections, whose flags come from
 * per-step switch tables, and then overwrites the tid, mt, mid and tier keys.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class TutorialAnalytics
	{
		/// <summary>
		/// Process looks up each Step value in _steps, so any value added here needs a matching
		/// entry there or the assertion in Process fails.
		/// </summary>
		public enum Step 
		{
			TUTORIAL_STARTED = 0,
			
			T1_START,
			T1_DRAG_CAMERA,
			T1_COVER_OUT,
			T1_ENEMY1_KILLED,
			T1_GET_COVER,
			T1_VICTORY,
			T1_FINISH,
			
			TUI1_SELECT,
			TUI1_STORE,
			TUI1_BUY,
			TUI1_PLAY,
			
			T2_START,
			T2_CHANGE_COVER,
			T2_WAVE1_KILLED,
			T2_MOVE_FORWARD,
			T2_VICTORY,
			T2_FINISH,
			
			TUI2_PLAY,
			
			T3_START,
			T3_TARGET_TAGGED,
			T3_TARGET_KILLED,
			T3_VICTORY,
			T3_FINISH,
			
			TUI3_UPGRADE,
			TUI3_AMMO_CHOSEN,
			TUI3_BUY,
			TUI3_PLAY,
			
			T4_START,
			T4_KNIFE_SELECTED1,
			T4_FIRST_GUARD_KILLED,
			T4_KNIFE_SELECTED2,
			T4_SECOND_GUARD_KILLED,
			T4_MOVED_FORWARD,
			T4_BOMB_PLANTED,
			T4_FINISH,
			
			T5_START,
			T5_ROCKET,
			T5_FINISH,

			TCHAL_START,
			TCHAL_FINISH,

			TUI_TC_COLLECT,
			TUI_BASE_UPGRADE,
			TUI_BASE_UPGRADE_LVL,
			TUI_BASE_PURCHASE_LVL,

			TUI_PVP,
			TUI_PVP_FIND_OPPONENT,
			TUI_PVP_ATTACK,
			TPVP_START,
			TPVP_FINISH,
			
			TUTORIAL_COMPLETED,
			
			TCONT1_MEDKIT,
			TCONT1_MEDKIT_USED,
			
			TCONT2_TESLA,
			TCONT2_TESLA_USED,
			
			TCONT3_ZOOM,
			TCONT3_ZOOM_USED,
			
			TCONT4_STICKY,
			TCONT4_STICKY_USED,
			
			TCONT5_ROCKETEER,
			TCONT5_ROCKETEER_AVOIDED,
			TCONT5_ROCKETEER_HIT,

			TCONT6_DRONE_WORKSHOP,
			TCONT6_DRONE_CRAFT,
			TCONT6_DRONE_ACTIVATE
		}

		/// <summary>
		/// Read-only description of one step: the event name kept as st2, the step's enum name and
		/// its level. Its value is fixed at 0.
		/// </summary>
		private class StepData
		{
			private readonly Step _step;
			private readonly string _st2;
			private readonly string _name;
			private readonly int _level;
			private readonly int _value;

			public StepData(string __st2, Step __step, int __level)
			{
				_st2 = __st2;
				_step = __step;
				_name = _step.ToString();
				_level = __level;
				_value = 0;
			}
			
			public Step step			{ get { return _step; } }
			public string st2			{ get { return _st2; } }
			public string name			{ get { return _name; } }
			public int level			{ get { return _level; } }
			public int value			{ get { return _value; } }

			/// <summary>
			/// Calls the overridable GetSpecificData, which lets StepDataCompleted add sections to
			/// the base payload.
			/// </summary>
			public Dictionary<string, string> GetData()
			{
				return GetSpecificData();
			}

			protected virtual Dictionary<string, string> GetSpecificData()
			{
				// Each flag passed to a Data section comes from one of the per-step switch tables
				// below. The merged result is then adjusted by the key overrides that follow.
				Dictionary<string, string> ret = Services.GameAnalytics.Merge(Data.GetDefaultData(IsTutorialStepWithMissionAnalytic(step)), 
																	 Data.GetCustomWeaponData(IsTutorialStepWithFullCustomWeaponAnalytic(step)), 
																	 Data.GetPvPData(IsTutorialStepWithFullPVPAnalytic(step)),
																	 Data.GetCustomPlayerData(IsTutorialStepWithFullCustomAnalytic(step)), 
																	 Data.GetNavigationData());
				// tid is the level padded to three digits plus the step name, so T1_FINISH at
				// level 7 gives "007_T1_FINISH".
				ChangeJSONForKey(ret, "tid", 
				                 string.Format("{0:000}_{1}", _level, _name));
				ChangeJSONForKey(ret, "mt", "Tutorial");
				ChangeJSONForKey(ret, "mid", _name);
				// tier is always "00" for tutorial events.
				ChangeJSONForKey(ret, "tier", string.Format("{0:00}", 0));
				return ret;
			}
		}

		
		/// <summary>
		/// Used for every step except the start and completion markers. Its event name is always
		/// TUTORIAL_STEP_COMPLETED, and its payload also merges the weapon upgrade and base defense
		/// sections.
		/// </summary>
		private class StepDataCompleted : StepData
		{		
			public StepDataCompleted(Step __step, int __level) : base("TUTORIAL_STEP_COMPLETED", __step, __level) {}
			
			protected override Dictionary<string, string> GetSpecificData()
			{		
				return Services.GameAnalytics.Merge(base.GetSpecificData(), Data.GetWeaponUpgradesData(), Data.GetBaseDefenseData(false));
			}
		}
		
		/// <summary>
		/// Steps waiting to be logged. It fills up while runtime analytics are suppressed during
		/// gameplay and is emptied after each flush.
		/// </summary>
		private List<StepData> _delayedLogQueue = new List<StepData>();

		/// <summary>
		/// Levels run from 0 to 64 in enum order, which gives zero-padded tid prefixes.
		/// TUTORIAL_STARTED and TUTORIAL_COMPLETED use plain StepData with their own event names.
		/// </summary>
		private List<StepData> _steps = new List<StepData>
		{
			new StepData("TUTORIAL_STARTED", Step.TUTORIAL_STARTED, 0),
			new StepDataCompleted(Step.T1_START, 1),
			new StepDataCompleted(Step.T1_DRAG_CAMERA, 2),
			new StepDataCompleted(Step.T1_COVER_OUT, 3),
			new StepDataCompleted(Step.T1_ENEMY1_KILLED, 4),
			new StepDataCompleted(Step.T1_GET_COVER, 5),
			new StepDataCompleted(Step.T1_VICTORY, 6),
			new StepDataCompleted(Step.T1_FINISH, 7),
			
			new StepDataCompleted(Step.TUI1_SELECT, 8),
			new StepDataCompleted(Step.TUI1_STORE, 9),
			new StepDataCompleted(Step.TUI1_BUY, 10),
			new StepDataCompleted(Step.TUI1_PLAY, 11),
			
			new StepDataCompleted(Step.T2_START, 12),
			new StepDataCompleted(Step.T2_CHANGE_COVER, 13),
			new StepDataCompleted(Step.T2_WAVE1_KILLED, 14),
			new StepDataCompleted(Step.T2_MOVE_FORWARD, 15),
			new StepDataCompleted(Step.T2_VICTORY, 16),
			new StepDataCompleted(Step.T2_FINISH, 17),
			
			new StepDataCompleted(Step.TUI2_PLAY, 18),
			
			new StepDataCompleted(Step.T3_START, 19),
			new StepDataCompleted(Step.T3_TARGET_TAGGED, 20),
			new StepDataCompleted(Step.T3_TARGET_KILLED, 21),
			new StepDataCompleted(Step.T3_VICTORY, 22),
			new StepDataCompleted(Step.T3_FINISH, 23),
			
			new StepDataCompleted(Step.TUI3_UPGRADE, 24),
			new StepDataCompleted(Step.TUI3_AMMO_CHOSEN, 25),
			new StepDataCompleted(Step.TUI3_BUY, 26),
			new StepDataCompleted(Step.TUI3_PLAY, 27),
			
			new StepDataCompleted(Step.T4_START, 28),
			new StepDataCompleted(Step.T4_KNIFE_SELECTED1, 29),
			new StepDataCompleted(Step.T4_FIRST_GUARD_KILLED, 30),
			new StepDataCompleted(Step.T4_KNIFE_SELECTED2, 31),
			new StepDataCompleted(Step.T4_SECOND_GUARD_KILLED, 32),
			new StepDataCompleted(Step.T4_MOVED_FORWARD, 33),
			new StepDataCompleted(Step.T4_BOMB_PLANTED, 34),
			new StepDataCompleted(Step.T4_FINISH, 35),

			new StepDataCompleted(Step.T5_START, 36),
			new StepDataCompleted(Step.T5_ROCKET, 37),
			new StepDataCompleted(Step.T5_FINISH, 38),

			new StepDataCompleted(Step.TCHAL_START, 39),
			new StepDataCompleted(Step.TCHAL_FINISH, 40),

			new StepDataCompleted(Step.TUI_TC_COLLECT, 41),
			new StepDataCompleted(Step.TUI_BASE_UPGRADE, 42),
			new StepDataCompleted(Step.TUI_BASE_UPGRADE_LVL, 43),
			new StepDataCompleted(Step.TUI_BASE_PURCHASE_LVL, 44),
			new StepDataCompleted(Step.TUI_PVP, 45),
			new StepDataCompleted(Step.TUI_PVP_FIND_OPPONENT, 46),
			new StepDataCompleted(Step.TUI_PVP_ATTACK, 47),
			new StepDataCompleted(Step.TPVP_START, 48),
			new StepDataCompleted(Step.TPVP_FINISH, 49),

			new StepData("TUTORIAL_COMPLETED", Step.TUTORIAL_COMPLETED, 50),

			new StepDataCompleted(Step.TCONT1_MEDKIT, 51),
			new StepDataCompleted(Step.TCONT1_MEDKIT_USED, 52),
			
			new StepDataCompleted(Step.TCONT2_TESLA, 53),
			new StepDataCompleted(Step.TCONT2_TESLA_USED, 54),
			
			new StepDataCompleted(Step.TCONT3_ZOOM, 55),
			new StepDataCompleted(Step.TCONT3_ZOOM_USED, 56),
			
			new StepDataCompleted(Step.TCONT4_STICKY, 57),
			new StepDataCompleted(Step.TCONT4_STICKY_USED, 58),

			new StepDataCompleted(Step.TCONT5_ROCKETEER, 59),
			new StepDataCompleted(Step.TCONT5_ROCKETEER_AVOIDED, 60),
			new StepDataCompleted(Step.TCONT5_ROCKETEER_HIT, 61),

			new StepDataCompleted(Step.TCONT6_DRONE_WORKSHOP, 62),
			new StepDataCompleted(Step.TCONT6_DRONE_CRAFT, 63),
			new StepDataCompleted(Step.TCONT6_DRONE_ACTIVATE, 64)};

		public void Process(Step step)
		{
			// Linear search over _steps; if a step appeared twice, the first entry would win.
			StepData data = _steps.Find((StepData s) => { return s.step == step;});
			Assertion.Check(data != null, "Cannot find data for step {0}", step);
			// The step is queued before the suppression check, so a suppressed step is kept rather
			// than lost.
			_delayedLogQueue.Add(data);
			// With disableRuntimeAnalytics set, steps raised during gameplay pile up in the queue.
			// The first Process or TryProcessQueue call outside gameplay then logs them all in
			// order.
			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics && Env.flags.Has(EnvFlags.GameplayRunning))
			{
				return;
			}
			foreach (StepData delayedData in _delayedLogQueue)
			{
				Log(delayedData);
			}
			_delayedLogQueue.Clear();
		}
		
		public void TryProcessQueue()
		{
			// Flushes without checking the quality setting or the gameplay flag.
			if (_delayedLogQueue != null && _delayedLogQueue.Count > 0)
			{
				foreach (StepData delayedData in _delayedLogQueue)
				{
					Log(delayedData);
				}
				_delayedLogQueue.Clear();
			}
		}
		
		/// <summary>
		/// Only TUI_PVP_ATTACK and the two TPVP steps pass true to the PvP data section.
		/// </summary>
		private static bool IsTutorialStepWithFullPVPAnalytic(Step step)
		{
			switch(step)
			{
				case Step.TPVP_START:
				case Step.TPVP_FINISH:
				case Step.TUI_PVP_ATTACK:
					return true;
				default:
					return false;
			}
		}
		
		private static bool IsTutorialStepWithFullCustomAnalytic(Step step)
		{
			switch(step)
			{
				case Step.T1_VICTORY:
				case Step.T1_FINISH:
				case Step.T2_VICTORY:
				case Step.T2_FINISH:
				case Step.T3_VICTORY:
				case Step.T3_FINISH:
				case Step.T4_FINISH:
				case Step.T5_FINISH:
				case Step.TCHAL_FINISH:
				case Step.TPVP_FINISH:
					return true;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// Inverted table: the listed menu steps and TUTORIAL_COMPLETED return false, and every
		/// other step returns true, including any newly added one.
		/// </summary>
		private static bool IsTutorialStepWithMissionAnalytic(Step step)
		{
			switch(step)
			{
				case Step.TUTORIAL_STARTED:
				case Step.TUI1_SELECT:
				case Step.TUI1_STORE:
				case Step.TUI1_BUY:
				case Step.TUI1_PLAY:
				case Step.TUI2_PLAY:
				case Step.TUI3_UPGRADE:
				case Step.TUI3_AMMO_CHOSEN:
				case Step.TUI3_BUY:
				case Step.TUI3_PLAY:
				case Step.TUI_TC_COLLECT:
				case Step.TUI_BASE_UPGRADE:
				case Step.TUI_BASE_UPGRADE_LVL:
				case Step.TUI_BASE_PURCHASE_LVL:
				case Step.TUI_PVP:
				case Step.TUI_PVP_FIND_OPPONENT:
				case Step.TUI_PVP_ATTACK:

				case Step.TUTORIAL_COMPLETED:
					return false;

				default:
					return true;
			}
		}
		
		/// <summary>
		/// Also inverted: the listed start, menu and marker steps return false, and any other step
		/// returns true.
		/// </summary>
		private static bool IsTutorialStepWithFullCustomWeaponAnalytic(Step step)
		{
			switch(step)
			{
				case Step.TUTORIAL_STARTED:
				case Step.TUI1_SELECT:
				case Step.TUI1_STORE:
				case Step.TUI1_BUY:
				case Step.TUI1_PLAY:	
				case Step.T1_START:
				case Step.T2_START:
				case Step.TUI2_PLAY:
				case Step.T3_START:
				case Step.TUI3_UPGRADE:
				case Step.TUI3_AMMO_CHOSEN:
				case Step.TUI3_BUY:
				case Step.TUI3_PLAY:
				case Step.T4_START:
				case Step.T5_START:
				case Step.TCHAL_START:
				case Step.TUI_TC_COLLECT:
				case Step.TUI_BASE_UPGRADE:
				case Step.TUI_BASE_UPGRADE_LVL:
				case Step.TUI_BASE_PURCHASE_LVL:
				case Step.TUI_PVP:
				case Step.TUI_PVP_FIND_OPPONENT:
				case Step.TUI_PVP_ATTACK:
				case Step.TPVP_START:	
				case Step.TUTORIAL_COMPLETED:
					return false;
				default:
					return true;
			}
		}
		
		private void Log(StepData data)
		{
			// Each event is sent with the fixed first argument PROG, the step's event name, its
			// enum name, value 0, its level and the built payload.
			Env.gameAnalytics.LogEvent("PROG", 
									   data.st2, null, data.name, data.value, data.level, data.GetData(), true);
		}

		/// <summary>
		/// Inserts the key or replaces an existing one, so a key already present from the merged
		/// sections is overwritten instead of making Add throw.
		/// </summary>
		private static void ChangeJSONForKey(Dictionary<string, string> data, string key, string newValue)
		{
			if (data.ContainsKey(key))
			{
				data.Remove(key);
			}
			data.Add(key, newValue);
		}
	}
}
