/*
 * Updates the crouch button's icon when a view change finishes. Both first-person views show the
 * crouch sprite and third person shows the stand-up sprite. Any other view type leaves the current
 * sprite unchanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class CrouchButtonHandler : MonoBehaviour, MessageViewChangeFinished.ISubscriber
	{
		public UISprite Icon;

		private const string CROUCH_SPRITE_NAME = "ButtonCrouch";
		private const string STAND_UP_SPRITE_NAME = "ButtonStandUp";

		public void OnViewChangeFinished(ViewType viewType)
		{
			switch (viewType)
			{
				case ViewType.FirstPerson:
				case ViewType.FirstPersonZooming:
					Icon.spriteName = CROUCH_SPRITE_NAME;
					break;
				case ViewType.ThirdPerson:
					Icon.spriteName = STAND_UP_SPRITE_NAME;
					break;
			}
		}

		/// <summary>
		/// The subscription is removed again in OnDestroy.
		/// </summary>
		private void Start()
		{
			GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
