/*
 * Persistent host that forwards Unity start, update, pause and GUI callbacks to the static Env and
 * keeps the latest instance reachable.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnvComponent : MonoBehaviour
	{
		public static EnvComponent Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		private void Start()
		{
			Env.Startup();
		}

		private void Update()
		{
			Env.Update();
		}

		private void OnApplicationPause(bool pause)
		{
			Env.OnApplicationPause(pause);
		}

		private void OnGUI()
		{
			Env.DrawUnityGUI();
		}
	}
}
