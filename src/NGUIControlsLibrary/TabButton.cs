using UnityEngine;

namespace NGUIControlsLibrary
{
	public class TabButton : MonoBehaviour
	{
		public TabControl Control;
		// The handler that a selection announced by the control reaches (as UIButtonMessage wires a button).
		public GameObject target;
		public string functionName;

		public bool IsSelected { get; internal set; }

		void OnClick()
		{
			if (Control == null)
				Control = NGUITools.FindInParents<TabControl>(gameObject);
			if (Control != null && Control.IsEnabled)
				Control.SelectItem(this, true);
		}
	}
}
