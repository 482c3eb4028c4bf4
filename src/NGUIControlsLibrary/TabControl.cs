using System;
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	public class TabControl : MonoBehaviour
	{
		public List<TabButton> Items = new List<TabButton>();

		public event Action<TabButton> OnSelected;

		public TabButton Selected { get; private set; }

		public bool IsEnabled { get; set; } = true;

		void Awake()
		{
			if (Items.Count == 0)
				Items.AddRange(GetComponentsInChildren<TabButton>(true));
			foreach (var item in Items)
				item.Control = this;
		}

		public void AddButton(TabButton button)
		{
			Items.Add(button);
			button.Control = this;
		}

		public void RemoveAllButtons()
		{
			ResetSelection(false);
			Items.Clear();
		}

		public void SelectItem(TabButton button, bool notify, bool force = false)
		{
			if (button == Selected && !force)
				return;
			if (Selected != null)
				Selected.IsSelected = false;
			Selected = button;
			if (button != null)
				button.IsSelected = true;
			if (notify && OnSelected != null)
				OnSelected(button);
		}

		public void ResetSelection(bool notify)
		{
			if (Selected != null)
				Selected.IsSelected = false;
			Selected = null;
			if (notify && OnSelected != null)
				OnSelected(null);
		}
	}
}
