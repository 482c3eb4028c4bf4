/*
 * Adds the scene name, scene type and whole seconds spent in that scene to a profiling record each
 * time Fill runs.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public class FPSMemSpyDataGameScene : FPSMemSpyDataAbstract
    {
		private string _sceneType;
		private string _sceneName;
		private string _previousScene;
		private float _sceneTime;

		private float _timeStartScene;

		/// <summary>
		/// Restarts the clock whenever the scene name differs from the one seen on the previous
		/// read, so it must be read after _sceneName is set. For example, a start at 10.0 s and a
		/// read at 25.6 s gives Round(15.6) = 16.
		/// </summary>
		private float _timeInScene{
			get{
				if(_previousScene != _sceneName){
					_previousScene = _sceneName;
					_timeStartScene = UnityEngine.Time.realtimeSinceStartup;
				}
				return _sceneTime = UnityEngine.Mathf.Round(UnityEngine.Time.realtimeSinceStartup - _timeStartScene);
			}
		}

        void Awake()
        {
			_timeStartScene = UnityEngine.Time.realtimeSinceStartup;
        }

        protected override void Fill(FPSMemSpyRecord record)
        {
			_sceneName = null;

			if(GameplayController.Present){
				_sceneType = "Gameplay";
				_sceneName = GetGameplayScene();
			}else{
				_sceneType = "Menu";
				_sceneName = GetMenuScene();
			}

			// When gameplay has no readable room, or a menu has no screen name, the scene type
			// falls back to "unknown" and the name to the loaded level name.
			if(_sceneName == null){
				_sceneType = "unknown";
				_sceneName = UnityEngine.Application.loadedLevelName;
			}

			record.Add ("sceneName", _sceneName);
			record.Add ("sceneType", _sceneType);
			record.Add ("timeInScene", (int)_timeInScene);
        }

		private static string GetGameplayScene()
		{
			string ret = null;
			try{
			 ret = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.name;
			}catch(Exception){}
			return ret;
		}

		private static string GetMenuScene()
		{
			string ret = null;
			if(ScreensManager.Instance != null)
			{
				ret = ScreensManager.Instance.GetCurrentScreenName();
			}
			return ret;
		}
    }
}
