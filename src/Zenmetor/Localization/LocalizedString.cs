/*
 * Wraps a localization id; converting it to string gives the id itself, not translated text, and a
 * null wrapper gives null.
 */
using System;

namespace Zenmetor.Localization
{
	[Serializable]
	public class LocalizedString
	{
		public string lid;

		public LocalizedString(string lid)
		{
			this.lid = lid;
		}

		public static implicit operator string(LocalizedString localizedString)
		{
			return localizedString == null ? null : localizedString.lid;
		}
	}
}
