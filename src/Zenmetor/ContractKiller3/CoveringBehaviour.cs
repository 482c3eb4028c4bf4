/*
 * Tracks whether a character is in cover and mirrors that state into crouching when the character
 * supports it. Entering cover turns crouching on and leaving turns it off; without crouching only
 * the flag changes.
 */
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class CoveringBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private CrouchingBehaviour _crouchingBehaviour;
		private bool _isCovering;

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			if (actor is ICharacterCrouching)
			{
				_crouchingBehaviour = (actor as ICharacterCrouching).crouchingBehaviour;
			}
		}

		public override void Cleanup()
		{
			_crouchingBehaviour = null;
			_isCovering = false;
			base.Cleanup();
		}

		public bool IsCovering()
		{
			return _isCovering;
		}

		public void HideInCover()
		{
			SetCovering(true);
		}

		public void UnhideInCover()
		{
			SetCovering(false);
		}

		private void SetCovering(bool covering)
		{
			_isCovering = covering;
			if (_crouchingBehaviour != null)
			{
				_crouchingBehaviour.isCrouching = covering;
			}
		}
	}
}
