/*
 * Runs an action once after a delay. It spawns a throwaway game object whose Update counts the
 * delay down, performs the action and then destroys the object.
 */
using UnityEngine;

namespace SS {
	public class DelayedActionExecutor : MonoBehaviour {
		private const string OBJECT_NAME = "DelayedActionExecutor";
			
		private Action _action;
		private float _timeLeft;
		
		public static void Execute(Action action, float delay, Transform parentTransform) {
			DelayedActionExecutor newInstance = new GameObject(OBJECT_NAME).AddComponent<DelayedActionExecutor>();
			newInstance._action = action;
			newInstance._timeLeft = delay;
			// Without a parent transform, the object stays at the scene root.
			if (parentTransform != null) {
				newInstance.transform.parent = parentTransform;
			}
		}

		private void Update() {
			_timeLeft -= Time.deltaTime;
			if (_timeLeft < 0f) {
				_action.Perform();
				Destroy(gameObject);
			}
		}

		private void OnDestroy() {
			_action = null;
		}
	}
}
