/*
 * Starts the mission held in Mission, which must be set beforehand. It notifies analytics, reseeds
 * Unity's random generator from the tick count and shows a wait dialog; once queued network
 * operations flush, it hides the dialog, pauses sound effects and loads the level.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Loads game from GameScene prototype
	/// </summary>
	public static class PrototypeGame
	{
        public static MissionDescriptor Mission = null;

		public static void Start ()
		{
			Analytics.Calculator.OnGameplayStarted();
			Random.seed = System.Environment.TickCount;
            // start from bot missions or Walled Garden PvP only
            if(!Mission.IsPVP || Mission.IsWalledGarden)
            {
                Env.play.StartMission(Mission.Ref.id);
            }
			DialogWait.ShowModal();  
			Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
						Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(1,Zenmetor.SoundManager.AudioType.SFX);
                LevelLoader.Load();
            });
		}

        public static void RecordLevelLoadStart(){}
        public static void RecordLevelLoadFinish(){}
	}
}
