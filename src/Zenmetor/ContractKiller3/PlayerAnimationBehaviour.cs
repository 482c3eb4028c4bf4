/*
 * Player animation behaviour that adds only a None action constant, value 0.
 */
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class PlayerAnimationBehaviour : AnimationBehaviour
	{
		public static class AnimationAction
		{
			public const int None = 0;
		}
	}
}
