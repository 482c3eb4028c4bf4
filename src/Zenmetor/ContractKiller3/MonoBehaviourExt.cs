/*
 * Hides the inherited transform with a property that caches the Transform component after the
 * first lookup.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MonoBehaviourExt : MonoBehaviour
	{
		Transform _transform;
		new public Transform transform
		{
			get
			{
				if (_transform != null)
				{
					return _transform;
				}
				return _transform = GetComponent<Transform>();
			}
		}
	}
}
