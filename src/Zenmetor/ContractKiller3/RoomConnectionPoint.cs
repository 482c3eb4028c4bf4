/*
 * Marks a transform where two rooms join, as an enter or exit point.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RoomConnectionPoint : MonoBehaviour 
	{
		public enum PointType
		{
			Enter,
			Exit
		}
		public PointType Type;    
	} 
}
