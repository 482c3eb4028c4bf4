/*
 * Drives an AI unit's combat phase as a set of sub-states. Six handles are created up front, two
 * of them with fixed implementations. The rest get a fresh implementation through
 * SetImplementation whenever a selector picks them, and the selector returns that handle.
 * Transitions route events to selectors: after the intro a firing node is chosen, arrival picks a
 * hiding or open-space loop, ReadyForWarAction may start a ticketed shooting sequence, and a
 * finished shooting sequence leads to relocating or staying. OnEvent keeps WarStateCounters
 * current, and those counters steer the relocation choices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Implementation for "War" state
    /// </summary>
    class WarState : BaseState
    {
        IStateHandle _introState;
        IStateHandle _relocateToFiringPointsState;
        IStateHandle _hidingLoopState;
        IStateHandle _openSpaceLoopState;
        IStateHandle _shootingSequenceState;
        IStateHandle _undefinedSituationState;
        
        /// <summary>
        /// Shared per-unit counters, written in OnEvent and read by the arrival and after-shooting
        /// selectors.
        /// </summary>
        WarStateCounters			counters = new WarStateCounters();
		
        public WarState(IAIControllable me) : base(me)
        {
        }
        
        public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator)
        {
            _introState = statesCreator(new War_Intro(me));
            // Null implementations are filled in by SetImplementation inside the selectors right
            // before the handle is returned.
            _relocateToFiringPointsState = statesCreator(null);
            _hidingLoopState = statesCreator(null);
            _openSpaceLoopState = statesCreator(null);
            _shootingSequenceState = statesCreator(null);
            _undefinedSituationState = statesCreator(new War_UndefinedSituation(me));
            return _introState;
        }

        public override IEnumerable<ITransition> ConstructTransitions()
        {            
            yield return
                new Transition<ReadyForWarAction>(
                    _hidingLoopState,
                    SelectWarActionBehaviour
                );

			yield return
				new Transition<ReadyForWarAction>(
					_openSpaceLoopState,
					SelectWarActionBehaviour
				);
			
			yield return
				new Transition<ShootingSequenceFinished>(
					_shootingSequenceState,
					SelectBehaviourAfterShooting
				);

            // Sniper readiness is routed to VerifySniperTarget, which falls back to the
            // after-shooting decision when the protagonist is in cover.
            yield return
                new Transition<SniperReadyToShoot>(
                    _shootingSequenceState,
                    VerifySniperTarget
                );					
			
            yield return 
                new Transition<WarStateIntroFinished>(
                    _introState,
                    SelectInitialRelocation
                );

			yield return 
				new Transition<FirePointWithCoverReached>(
					_relocateToFiringPointsState,
					SelectBehaviourOnCoveredNodeAfterArrival
				);

			yield return 
				new Transition<FirePointOpenSpaceReached>(
					_relocateToFiringPointsState,
					SelectBehaviourOnOpenSpaceNodeAfterArrival
				);		
        }

        public override void OnEvent(object triggeredEvent)
        {
		    base.OnEvent(triggeredEvent);

			if(triggeredEvent is TookDamage)
			{
				// Stores the latest hp fraction and sets a per-node damage flag; only NewNode
				// clears the flag.
				counters.hpPortionLeft = (triggeredEvent as TookDamage).hpPortionLeft;
				counters.nodeHadDamage = true;
			}
			if(triggeredEvent is ShootingSequenceFinished)
			{
				counters.nodeShootingSessions++;
			}
			// Arrival at any firing node resets the per-node counters and counts a relocation; the
			// first arrival after the intro makes relocationsCount 1.
			if(triggeredEvent is FirePointOpenSpaceReached || triggeredEvent is FirePointWithCoverReached)
			{
				counters.NewNode();
			}
        }

        /// <summary>
        /// The behaviour type chooses the sequence; only the default sequence uses the pose, and
        /// every variant carries the ticket.
        /// </summary>
        IStateImplementation NewShootingSequence(ITicket ticket, ShootingPoses shootingPose)
        {
			if(me.settings.behaviour_type == AIBehaviourRef.BehaviourType.sniper)
			{
				return new War_SniperShootingSequence(me, ticket);
			}
			else if(me.settings.behaviour_type == AIBehaviourRef.BehaviourType.rocketeer)
			{
				return new War_RocketeerShootingSequence(me, ticket);
			}
			else
			{
				return new War_ShootingSequence(me, ticket, shootingPose);
			}
        }
		
		bool SelectNewShootingPose(UnitNode node, ref ShootingPoses selectedPose)
		{			
			// Returns false without touching selectedPose for non-firing nodes. The error log
			// names the unit's current node, which is the node every shown caller passes.
			if(node == null || !(node is EnemyFiringNode))
				return false;
			
			var poses = (node as EnemyFiringNode).ShootingPosesSupported; 
            if(poses == null || poses.Length == 0)
			{
				Logger.Error("firing node has no shooting poses supported: " + me.placingBehaviour.CurrentNode.name);
				return false;
			}
			
            // Integer Random.Range excludes the upper bound, so each supported pose is equally
            // likely.
            selectedPose = poses[UnityEngine.Random.Range(0, poses.Length)];
			return true;
		}
		
		IStateHandle SelectInitialRelocation(object message)
		{			
			// If no free node exists in this zone and frontline, the unit falls into the undefined
			// situation; open-space nodes are allowed only for this initial move.
			var nextState = _undefinedSituationState;
			
            EnemyFiringNode node = null;
            if (TryGettingFiringNodeForRelocation(ref node, true))
            {
                nextState = _relocateToFiringPointsState.SetImplementation(new War_RelocateToFiringPoints(me, node, null));
            }
            
			return nextState;
		}
		
		IStateHandle SelectWarActionBehaviour(ReadyForWarAction message)
		{			
			IStateHandle nextState = null;

            if (nextState == null)
            {
                PlayerNode protagonist = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
                // Shooting is attempted only when the protagonist can shoot from this unit's zone,
                // and then only half the time; otherwise null is returned.
                if (protagonist.CanShootFrom(me.placingBehaviour.CurrentNode.Zone) && UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    ShootingPoses selectedPose = ShootingPoses.OpenSpaceCrouch;
                    if (SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref selectedPose))
                    {

                        var maxDelay = me.settings.covered_state_max_delay_before_action_attempts;
                        var progressPerSecond =
                            2f *
                            maxDelay;
                        // Ticket priority rises with inactivity past the delay. A maxDelay of 2
                        // gives a divisor of 4, so 4 s of inactivity gives 0.5, up to 2 s gives 0,
                        // and 6 s or more gives 1.
                        var ticketStrength =
                            UnityEngine.Mathf.Clamp01(
                                (message.inactivityTime - maxDelay) /
                                progressPerSecond);

                        ITicket ticket = null;
                        // Cover nodes and open-space nodes draw from separate pools with separate
                        // limits.
                        if (me.placingBehaviour.CurrentNode.isCover)
                        {
                            ticket = me.ticketSystem.coveredShootingTickets.GetTicket(ticketStrength);
                        }
                        else
                        {
                            ticket = me.ticketSystem.openSpaceShootingTickets.GetTicket(ticketStrength);
                        }

                        // Without a ticket, nextState stays null.
                        if (ticket != null)
                        {
                            nextState =
                                _shootingSequenceState
                                .SetImplementation(
                                    NewShootingSequence(ticket, selectedPose));
                        }
                    }
                }
            }
            
			return nextState;
		}
		
		IStateHandle SelectBehaviourOnCoveredNodeAfterArrival(FirePointWithCoverReached message)
		{			
			// Random looking happens only on the first node, and only before any shooting session
			// has finished there.
			bool lookRandom = counters.relocationsCount <= 1 && counters.nodeShootingSessions == 0;
			return _hidingLoopState.SetImplementation(new War_HidingLoop(me, message.coverPoseTaken, lookRandom));
		}
		
		IStateHandle SelectBehaviourOnOpenSpaceNodeAfterArrival(object message)
		{
			IStateHandle nextState = _undefinedSituationState;
			
			var shootingPose = ShootingPoses.OpenSpaceCrouch;
			// Open-space arrival needs a supported pose; otherwise the undefined-situation state
			// is used.
			if(SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref shootingPose))
			{
				nextState = 
					_openSpaceLoopState.SetImplementation(
						new War_OpenSpaceLoop(me, shootingPose)
					);
			}
			
			return nextState;
		}

        IStateHandle VerifySniperTarget(object message)
        {
            // While the protagonist is not covering, null is returned.
            if (GameplayController.PlayerController.Protagonist.IsCovering)
            {
                return SelectBehaviourAfterShooting(message);
            }

            return null;
        }

        bool TryGettingFiringNodeForRelocation(ref EnemyFiringNode relocationNode, bool canUseOpenSpaceNodes)
        {
            int myZone = me.placingBehaviour.CurrentNode.Zone;
            int myFrontline = me.placingBehaviour.CurrentNode.Frontline;
            // Candidates are unoccupied EnemyFiringNodes that share the unit's zone and frontline,
            // limited to cover nodes unless open space is allowed; the current node is then
            // removed from the list.
            Predicate<UnitNode> pred =
                delegate(UnitNode n)
                {
                    return
                        n is EnemyFiringNode &&
                        n.Zone == myZone &&
                        n.Frontline == myFrontline &&
                        (canUseOpenSpaceNodes || n.isCover) &&
                        !(n is IOccupiedNode && (n as IOccupiedNode).IsOccupied);
                };
            List<UnitNode> relocationNodes = me.nodes.GetAllNodes().FindAll(pred);

            if (me.placingBehaviour.CurrentNode != null)
                relocationNodes.Remove(me.placingBehaviour.CurrentNode);
            
            if (relocationNodes.Count == 0)
                return false;
            
            // Uniform random choice among the remaining candidates.
            relocationNode = relocationNodes[UnityEngine.Random.Range(0, relocationNodes.Count)] as EnemyFiringNode;
            return true;
        }
		
		/// <summary>
		/// Decides between relocating and staying. Relocation is wanted after damage at this node
		/// with hp below the threshold, or after enough time at the node plus enough shooting
		/// sessions. For example, a threshold of 0.5 and hp of 0.4 after a hit here relocates at
		/// once.
		/// </summary>
		IStateHandle SelectBehaviourAfterShooting(object message)
		{
			// in general, we should select a new position, but maybe we should wait
			
			bool hadNodeExtraDamage = counters.nodeHadDamage && counters.hpPortionLeft < me.settings.hp_portion_left_when_start_want_to_relocate_asap;
			bool couldMoveNow = UnityEngine.Time.time - counters.nodeArrivalTimestamp >= me.settings.min_time_on_node_before_relocation_allowed;
			// The session target is a random pick in [min, max] minus one: min 1 and max 3 give 0,
			// 1 or 2, so a target of 0 is already met.
			int delayTargetValue = UnityEngine.Random.Range(
				me.settings.min_shooting_sessions_before_relocation_desired,
				me.settings.max_shooting_sessions_before_relocation_desired+1)-1;
			bool shootingSessionsDone = counters.nodeShootingSessions >= delayTargetValue;
			
			if(me.settings.allow_relocation)
			if(hadNodeExtraDamage || (couldMoveNow && shootingSessionsDone))
			{
			
	            EnemyFiringNode node = null;
	            if (TryGettingFiringNodeForRelocation(ref node, false))
	            {
					// With tickets, a missing relocation ticket falls through to staying; without
					// tickets, relocation is unconditional once a node is found.
					if(me.settings.use_relocation_tickets)
					{
			           var ticket = me.ticketSystem.relocationTickets.GetTicket();

			            if (ticket != null)
			            {
			                return
			                    _relocateToFiringPointsState
			                        .SetImplementation(new War_RelocateToFiringPoints(me, node, ticket));
			            }
					}
					else
					{
			            return
			                _relocateToFiringPointsState
			                    .SetImplementation(new War_RelocateToFiringPoints(me, node, null));
					}
	            }
			}
            
			// When staying, cover nodes resume the hiding loop, open-space nodes get a new random
			// pose, and a node without poses ends in the undefined situation.
			if(me.placingBehaviour.CurrentNode.isCover)
			{
				return _hidingLoopState.SetImplementation(new War_HidingLoop(me, false));
			}
			else
			{
				var shootingPose = ShootingPoses.OpenSpaceCrouch;
				if(SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref shootingPose))
				{
					return _openSpaceLoopState.SetImplementation(new War_OpenSpaceLoop(me, shootingPose));
				}
			}
            
            return _undefinedSituationState;
		}
    }
}
