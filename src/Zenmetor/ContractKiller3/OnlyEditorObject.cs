using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Destroys its own game object as soon as it wakes.
	/// </summary>
	public class OnlyEditorObject : MonoBehaviour
	{

		void Awake()
		{
			Destroy(gameObject);
		}
	}
}
