/*
 * Keeps one selected TabButton among Items. SelectItem clears the old button's IsSelected flag and
 * sets the new one. When notify is set, it raises OnSelected and sends the button's functionName
 * message to its target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	public class TabControl : MonoBehaviour
	{
		public List<TabButton> Items = new List<TabButton>();
		// The item selected (and announced to OnSelected) when the control wakes; -1: none.
		public int SelectedIndex = -1;

		public event Action<TabButton> OnSelected;

		public TabButton Selected { get; private set; }

		public bool IsEnabled { get; set; } = true;

		void Awake()
		{
			// An empty list is filled from the children, inactive ones included.
			if (Items.Count == 0)
				Items.AddRange(GetComponentsInChildren<TabButton>(true));
			foreach (var item in Items)
				item.Control = this;
			// Out-of-range values, -1 included, leave nothing selected.
			if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
				SelectItem(Items[SelectedIndex], true);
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
			// Selecting the current button again does nothing unless force is set.
			if (button == Selected && !force)
				return;
			if (Selected != null)
				Selected.IsSelected = false;
			Selected = button;
			if (button != null)
				button.IsSelected = true;
			if (notify)
			{
				OnSelected.InvokeEvent(button);
				if (button != null && button.target != null)
					button.target.SendMessage(button.functionName, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void ResetSelection(bool notify)
		{
			// Passing force makes a reset notify even when nothing was selected.
			SelectItem(null, notify, true);
		}
	}
}
