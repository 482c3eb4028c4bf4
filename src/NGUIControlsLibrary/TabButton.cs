using UnityEngine;

namespace NGUIControlsLibrary
{
	public class TabButton : MonoBehaviour
	{
		public TabControl Control;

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
