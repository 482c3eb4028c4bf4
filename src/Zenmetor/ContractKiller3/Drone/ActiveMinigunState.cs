/*
 * Drives a minigun drone while it is active. Activation locks the model onto the protagonist and
 * starts a relocation chain. Each MovingCoroutine books a free node in the drone's zone, flies
 * there, and on arrival starts the next MovingCoroutine. The first arrival also starts an endless
 * burst-firing coroutine. _shootingStarted is shared between the two coroutines: it gates that
 * single start and adds a wait before every later relocation.
 */
using Zenmetor.ContractKiller3.StateMachine;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.Drone
{
	public class ActiveMinigunState : DroneAIState
	{
		private bool _shootingStarted; 

		public ActiveMinigunState( IDroneAIControllable me ) : base( me ){}
		public override void Activate()
		{
			_me.soundModel.Activate();

			_shootingStarted = false;
			_me.runner.StartCoroutine( MovingCoroutine() );
			_me.model.LockTarget( GameplayController.PlayerController.Protagonist );
		}
		
		public override void Deactivate()
		{
			_me.model.LockTarget( null );
		}

		private IEnumerator ShootingCoroutine()
		{
			// Duration is in seconds and fire_rate is in shots per minute. For example, 3 seconds
			// at 600 gives round(3*600/60) = 30 shots spaced 0.1 seconds apart.
			float shootingDuration = UnityEngine.Random.Range( _me.droneRef.shooting_duration_min, _me.droneRef.shooting_duration_max );
			int count = Mathf.RoundToInt( shootingDuration * _me.droneRef.fire_rate / 60f );

			while( true )
			{
				for ( int i = 0; i < count; i++ )
				{
					LoggerSingleton<DroneLogger>.Info( "Bang!" );
					_me.soundModel.Shoot();
					// The player's position is read again for each shot, so a burst follows a
					// moving player.
					_me.weapon.MakeShotToTarget( GameplayController.PlayerController.Protagonist.transform.position, 1f );
					yield return new WaitForSeconds( 60f / _me.droneRef.fire_rate );
				}
				
				// The pause between bursts is random. The loop never ends on its own.
				yield return new WaitForSeconds( UnityEngine.Random.Range( _me.droneRef.shooting_interval_min, _me.droneRef.shooting_interval_max ) );
			}
		}
		
		private IEnumerator MovingCoroutine()
		{
			// The first call moves at once. After shooting has begun, each relocation first waits
			// a random interval.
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
			// Candidates are free drone nodes in the drone's current zone whose frontline is at or
			// beyond the player's node frontline.
			List<UnitNode> nodes = _me.nodes.GetAllNodesOfType<EnemyDroneNode>().
										FindAll( ( UnitNode nod ) => !( nod as EnemyDroneNode ).IsOccupied &&
																	  nod.Frontline >= playerNode.Frontline &&
																	  nod.Zone == _me.placingBehaviour.CurrentNode.Zone );
			Assertion.Check( nodes.Count > 0, "Drone should have firing nodes in his zone and in desired frontlines" );
			
			// The current node can still pass the filter if it was never booked. Removing it
			// forces a real relocation.
			if( nodes.Contains( _me.placingBehaviour.CurrentNode ) )
			{
				nodes.Remove( _me.placingBehaviour.CurrentNode );
			}

			if( nodes.Count > 0 )
			{
				// The current node is released and the random target booked before the move, so
				// other drones filtering meanwhile skip the target.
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
				// On arrival, the shooting loop starts only once, the drone is placed on the node,
				// and a new MovingCoroutine continues the chain.
				_me.model.StartMove( targetNode.transform.position, 5f, delegate {
					_me.soundModel.StopMove();
					_me.soundModel.StartIdle();

					if ( !_shootingStarted )
					{
						_me.runner.StartCoroutine( ShootingCoroutine() );
						_shootingStarted = true;
					}
				
					_me.placingBehaviour.PlaceOnNode( targetNode );
				
					_me.runner.StartCoroutine( MovingCoroutine() );
				});
			}
			else
			{
				// With no free node, the code waits one frame and retries. Once shooting has
				// begun, the retry also waits a relocation interval first.
				yield return null;
				_me.runner.StartCoroutine( MovingCoroutine() );
			}
		}
		
		public override void OnEvent(object triggeredEvent)
		{}
	}
}
