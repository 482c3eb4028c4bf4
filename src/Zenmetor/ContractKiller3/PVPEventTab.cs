/*
 * Switches a tab's look by activating exactly one of the Selected and Unselected objects.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventTab : MonoBehaviour
	{
		public GameObject Selected;
		public GameObject Unselected;
		
		public void Select()
		{
			SetSelected(true);
		}
		
		public void Deselect()
		{
			SetSelected(false);
		}
		
		void SetSelected(bool selected)
		{
			Selected.SetActive(selected);
			Unselected.SetActive(!selected);
		}
	}
}
