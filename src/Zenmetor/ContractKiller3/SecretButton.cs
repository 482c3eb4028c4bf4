/*
 * Forwards the press-down of one of four corner buttons to a SecretController; releases are
 * ignored.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SecretButton : MonoBehaviour
	{
		public SecretController Controller;

		public enum Type
		{
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight
		}
		public Type ButtonType;

		private void OnPress(bool pressed)
		{
			if (pressed)
			{
				Controller.SecretButtonPressed(ButtonType);
			}
		}
	}
}
