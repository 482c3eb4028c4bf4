/*
 * Everything the AI state logic can reach on a controlled unit: settings, model, placement,
 * runner, weapon, event sink, protagonist target providers, navigation, room nodes, sniper aiming,
 * tickets and last player cover position.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.StateMachine
{
	public interface IAIControllable
	{
		AIBehaviourRef settings { get; }
		IHumanoidModel model { get; }
		INodePlacingBehaviour placingBehaviour { get; }
		ICoroutineRunner runner { get; }
		AIWeapon weapon { get; }
		IStateMachineEventTriggerer messaging { get; }
		Func<Vector3> protagonistTargeter { get; }
		Func<Vector3> protagonistLookAtTargeter { get; }
		Zenmetor.Actor.INavigation navigation { get; }
		RoomNodes nodes { get; }
		SniperAiming sniperAiming { get; }
		TicketSystem ticketSystem { get; }
		Vector3 lastPlayerCoverPosition { get; }
		bool isSchizophreniaAvailable { get; }
		bool TrySwitchingSchizophrenia();
	}
}
