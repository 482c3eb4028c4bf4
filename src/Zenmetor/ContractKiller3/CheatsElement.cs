/*
 * Destroys its own game object as soon as it wakes, and logs the object's name.
 */
using UnityEngine;
namespace Zenmetor.ContractKiller3 {
	public class CheatsElement : MonoBehaviour {
		void Awake () {
			UnityEngine.Object.Destroy (this.gameObject);
			LoggerSingleton<AppLogger>.Info ("{0} was removed by CheatsElement", name);
		}
	}
}
