using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Removes its game object when play starts, so it exists only while editing.
	/// </summary>
	public class EditTimeOnlyObject : MonoBehaviour
	{
		void Awake()
		{
			if (Application.isPlaying)
				Destroy(gameObject);
		}
	}
}
