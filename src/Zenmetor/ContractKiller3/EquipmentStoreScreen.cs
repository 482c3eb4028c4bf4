/*
 * A big-plate store screen that adds nothing to BigPlatesStoreScreen's behaviour.
 */
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentStoreScreen : BigPlatesStoreScreen
	{
	}
}
