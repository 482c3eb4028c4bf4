/*
 * Toggles an element's visuals so exactly one of its selected and unselected objects is active.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ScrollElement : MonoBehaviour
	{
		public GameObject Selected;
		public GameObject Unselected;

		public void SetSelection(bool selected)
		{
			Selected.SetActive(selected);
			Unselected.SetActive(! selected);
		}
	}
}
