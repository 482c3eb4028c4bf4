/*
 * Player destruction behaviour whose Destructed override has an empty body and does not call the
 * base version.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerDestructionBehaviour : DestructionBehaviour
	{
		public PlayerDestructionBehaviour()
		{
		}

        protected override void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
        }
    }
}
