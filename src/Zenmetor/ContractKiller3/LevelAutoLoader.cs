/*
 * On wake, loads the scene named after the chosen Levels value unless that value is None.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LevelAutoLoader : MonoBehaviour
	{
		public Levels level;

		void Awake()
		{
			if (level != Levels.None)
			{
				Application.LoadLevel(level.ToString());
			}
		}

		public enum Levels
		{
			None,
			Boot
		}
	}
}
