/*
 * Player-specific shooting behaviour that adds nothing to CharacterShootingBehaviour.
 */
namespace Zenmetor.ContractKiller3
{
	public class PlayerShootingBehaviour : CharacterShootingBehaviour
	{
	}
}
