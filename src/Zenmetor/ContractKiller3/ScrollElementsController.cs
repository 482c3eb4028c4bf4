/*
 * Keeps exactly as many ScrollElement children as requested, reusing existing ones, and marks one
 * as selected.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
	public class ScrollElementsController : MonoBehaviour
	{
		public GameObject ScrollElementPrefab;

		private UIGrid _grid;
		private List<ScrollElement> _elements = new List<ScrollElement>();

		#region Init

		public void Init(int amount)
		{
			// Extra elements are destroyed from the front and missing ones are created from the
			// prefab; the grid is then laid out and the first element selected.
			while (_elements.Count > amount)
			{
				Destroy(_elements.First().gameObject);
				_elements.RemoveAt(0);
			}
			for (int i = _elements.Count; i < amount; i++)
			{
				var scrollElement = Utils.Instantiate(ScrollElementPrefab);
				Utils.PlaceUnder(scrollElement, transform);
				var scollElementComponent = scrollElement.GetComponent<ScrollElement>();
				_elements.Add(scollElementComponent);
			}

			_grid.Reposition();
			Select(0);
		}

		public void Select(int index)
		{
			// Any index outside the list, such as -1, deselects every element.
			for (int i = 0; i < _elements.Count; i++)
			{
				_elements[i].SetSelection(i == index);
			}
		}

		#endregion

		private void Awake()
		{
			// Init relies on this cached grid, so it must run after Awake.
			_grid = GetComponent<UIGrid>();
		}
	}
}
