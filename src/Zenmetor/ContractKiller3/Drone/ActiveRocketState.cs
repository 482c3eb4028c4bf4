/*
 * Drives a rocket drone while it is active, as a repeating cycle of move, aim, fire and move.
 * MovingCoroutine books and flies to a free node in the drone's zone, or stays put if none is
 * free. It then starts ShootingCoroutine, which announces aiming, waits the spin-up time, fires
 * one rocket and starts the next MovingCoroutine. _isAiming lets Deactivate close an interrupted
 * aim.
 */
using Zenmetor.ContractKiller3.StateMachine;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.Drone
{
	public class ActiveRocketState : DroneAIState
	{
		private bool _shootingStarted; 
		private bool _isAiming;

		public ActiveRocketState( IDroneAIControllable me ) : base( me ){}
		public override void Activate()
		{
			_shootingStarted = false;	
			_me.soundModel.Activate();
			_me.runner.StartCoroutine( MovingCoroutine() );
			_me.model.LockTarget( GameplayController.PlayerController.Protagonist );
			
			_isAiming = false;
		}
		
		public override void Deactivate()
		{
			// An aim cut short still sends the finished message, so listeners receive a finished
			// message for every started one.
			if ( _isAiming) {
				GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
			}
			_me.model.LockTarget( null );
		}

		private IEnumerator ShootingCoroutine()
		{
			// Setting this on the first shot makes every later relocation wait a random interval.
			_shootingStarted = true;
			// The position is captured once at aim start. The rocket goes where the player stood
			// then, not where the player is after spin-up.
			Vector3 playerPos = GameplayController.PlayerController.Protagonist.transform.position;
			
			GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, playerPos);
			_isAiming = true;
			
			yield return new WaitForSeconds(_me.droneRef.spin_up_time); 

			LoggerSingleton<DroneLogger>.Info("Bang!");
			_me.soundModel.Shoot();
			_me.weapon.MakeShotToTarget( playerPos, 1f ); 

			GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
			_isAiming = false;
			
			// Each shot leads back into relocation.
			_me.runner.StartCoroutine( MovingCoroutine() );
		}
		
		private IEnumerator MovingCoroutine()
		{
			// No wait happens before the very first move, since no shot has been fired yet.
			if ( _shootingStarted )
			{
				yield return new WaitForSeconds(
					UnityEngine.Random.Range
					(
						_me.droneRef.relocation_interval_min,
						_me.droneRef.relocation_interval_max
					)
				);
			}

			UnitNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
			// The node filter matches the minigun drone's: free, same zone, and at or beyond the
			// player's frontline.
			List<UnitNode> nodes = _me.nodes.GetAllNodesOfType<EnemyDroneNode>().
										FindAll( ( UnitNode nod ) => !( nod as EnemyDroneNode ).IsOccupied &&
																	  nod.Frontline >= playerNode.Frontline &&
																	  nod.Zone == _me.placingBehaviour.CurrentNode.Zone );
			Assertion.Check( nodes.Count > 0, "Drone should have firing nodes in his zone and in desired frontlines" );
			
			// The current node is removed so that a found target always means an actual move.
			if( nodes.Contains( _me.placingBehaviour.CurrentNode ) )
			{
				nodes.Remove( _me.placingBehaviour.CurrentNode );
			}

			if( nodes.Count > 0 )
			{
				UnitNode targetNode = nodes.GetRandom();
				
				//Unbook placing node.
				if( _me.placingBehaviour.CurrentNode is IOccupiedNode )
				{
					( _me.placingBehaviour.CurrentNode as IOccupiedNode ).IsOccupied = false;
				}

				//Book target node
				( targetNode as EnemyDroneNode ).IsOccupied = true;
			
				_me.soundModel.StopIdle();
				_me.soundModel.StartMove();
				// On arrival, the drone is placed on the target node and aiming begins.
				_me.model.StartMove( targetNode.transform.position, 5f, delegate {
					_me.soundModel.StartIdle();
					_me.soundModel.StopMove();
				
					_me.placingBehaviour.PlaceOnNode( targetNode );
				
					_me.runner.StartCoroutine( ShootingCoroutine() );
				});
			}
			else
			{
				// With no free node the drone fires from where it is, and that shot then triggers
				// the next relocation attempt.
				_me.runner.StartCoroutine( ShootingCoroutine() );
			}
		}
		
		public override void OnEvent(object triggeredEvent)
		{}
	}
}
