/*
 * Remembers the last deep-link screen and selection and reports them as event parameters.
 */
using System.Collections.Generic;

namespace Analytics
{
	public class DeepLinkingAnalytics
	{
		private string _screen;
		private string _select;

		public void Process(string screen, string select)
		{
			_screen = screen;
			_select = select;
		}

		public Dictionary<string, string> GetData()
		{
			var data = new Dictionary<string, string>();
			// Gives no keys until Process receives a screen; a null selection is sent as empty.
			if (_screen != null)
			{
				data.Add("deep_link_screen", _screen);
				data.Add("deep_link_select", _select ?? string.Empty);
			}
			return data;
		}
	}
}
