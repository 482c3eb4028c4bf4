/*
 * Pairs one Condition child with one Action child. Init finds and initializes both; from then on,
 * each frame the action runs as soon as the condition succeeds. The object is then destroyed or
 * deactivated so the action fires once.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS {
	public class Sequence : Element {
		public class Logger : LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("SS.Sequence");
			}
		}
		
		public bool DestroyAfterPerform = true;
		
		private bool _initialized;
		private Condition _condition;
		private Action _action;
		
		private void OnDestroy() {
			Release();
		}

		private void Update() {
			if (_initialized && _condition.Succeeded()) {
				Logger.Info("Sequence \"{0}\" started", name);
				_action.Perform();
				if (DestroyAfterPerform) {
					Destroy(gameObject);
				}
				else {
					// Deactivating stops Update but keeps the object, so the condition and action
					// are not released here.
					gameObject.SetActive(false);	
				}
			}
		}

		public override void Init() {
			_condition = GetChildOfType<Condition>(transform);
			_action = GetChildOfType<Action>(transform);
			
			_condition.Init();
			_action.Init();
			
			_initialized = true;
		}

		public override void Release() {
			if (_condition != null) {
				_condition.Release();
				_condition = null;
			}
			if (_action != null) {
				_action.Release();
				_action = null;
			}
			base.Release();
		}
	}
}
