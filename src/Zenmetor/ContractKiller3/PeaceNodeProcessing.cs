using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Holds inspector flags only and has no behaviour of its own.
	/// </summary>
	public class PeaceNodeProcessing : MonoBehaviour
	{
		public bool DoNothing;
		public bool DoNotProcessAfterSpawn;//Need for spawned guys, but who are too close to path, so they cannot find themselves on navmesh and fall
	}
}
