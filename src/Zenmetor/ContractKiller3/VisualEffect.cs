/*
 * Base for effects that raise OnFinish when destroyed; subclasses override the empty Awake and
 * Start.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VisualEffect : MonoBehaviour
	{
		public event System.Action OnFinish;
		
		protected virtual void Awake()
		{
		}
		
		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			if (OnFinish != null)
			{
				OnFinish();
			}
		}
	}
}
