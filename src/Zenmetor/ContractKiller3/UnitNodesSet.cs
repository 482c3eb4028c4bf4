namespace Zenmetor.ContractKiller3
{
	using UnityEngine;

	/// <summary>
	/// MonoBehaviour component with no members of its own.
	/// </summary>
	public class UnitNodesSet : MonoBehaviour
	{
		
	}
}
