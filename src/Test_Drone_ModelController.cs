/*
 * Provides a scene test harness for drone models and weapons. Start collects every drone model,
 * drone weapon and enemy drone node component on active objects. Update forwards a pending state
 * request to all collected models, then reads the keyboard to orbit, raise or lower this object.
 * It can also fire all weapons. MakeShot spawns a physics cube from a model's weapon child to test
 * shooting visuals.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.SoundManager;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Test_Drone_ModelController : MonoBehaviour 
{
	public Zenmetor.Actor.Actor TargetActor;

	/// <summary>
	/// These lists are filled once in Start and are not refreshed for objects created later.
	/// </summary>
	private List<IDroneWeapon> _dronesWeaponsController = new List<IDroneWeapon>();
	private List<IDroneModel> _dronesController = new List<IDroneModel>();
	private List<EnemyDroneNode> _droneNodes = new List<EnemyDroneNode>();
	
	/// <summary>
	/// This pending request is consumed by the next Update, which clears the flag before
	/// dispatching.
	/// </summary>
	private DroneModelStates _requestedState;
	private bool _isChangeStateRequested;
	private bool _positionHasChanged;
	
	private bool _isRotating;
	private float _lastShotTimeStamp;
	private float _lastShotDuration;
	
	private float _shotIntervalRequested = 0.5f;
	
	private float _targetingFixedTime = 5.0f;
	private float _prepareShootingFixedTime = 1.0f;

	void Awake()
	{
		// The sound system is set up in Awake so it is ready before any Start method in the scene
		// runs.
		SoundManager.Init();
		
	}

	// Use this for initialization
	void Start ()
	{
		GameObject[] objs = FindObjectsOfType( typeof(GameObject) ) as GameObject[];
		// A single object can land in several lists if it carries more than one of these
		// components.
		foreach ( var obj in objs )
		{
			var droneController = obj.GetComponent( typeof( IDroneModel ) ) as IDroneModel;
			if ( droneController != null )
			{
				_dronesController.Add( droneController );
			}
			
			var weaponsController = obj.GetComponent( typeof( IDroneWeapon ) ) as IDroneWeapon;
			if ( weaponsController != null )
			{
				_dronesWeaponsController.Add( weaponsController );
			}
			
			var nodeController = obj.GetComponent( typeof( EnemyDroneNode ) ) as EnemyDroneNode;
			if ( nodeController != null )
			{
				_droneNodes.Add( nodeController );
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// if model state change requested -> call apropriate model function
		if ( _isChangeStateRequested )
		{
			// A state change also counts as a position change for this frame.
			_positionHasChanged = true;
			
			_isChangeStateRequested = false;
			// Only the four listed cases act. Any other requested value is consumed without a
			// call.
			switch ( _requestedState )
			{
				case DroneModelStates.Sleep:
				{
					foreach( var model in _dronesController )
					{
						model.StartSleep();
					}
					
					break;
				}

				case DroneModelStates.Idle:
				{
					foreach( var model in _dronesController )
					{
						model.StartIdle();
					}
					
					break;
				}

				case DroneModelStates.Shooting:
				{
					foreach( var model in _dronesController )
					{
						// Models are put into firing with a null target.
						model.StartFiring( null );
					}

					break;
				}

				case DroneModelStates.Dead:
				{
					foreach( var model in _dronesController )
					{
						model.StartDeath();
					}

					break;
				}
			}
		}
		
	
		Vector3 pos = transform.position;
		// Only one branch runs per frame, in the order listed. A release of any movement key wins
		// over held keys, and when several keys are held only the first listed one acts.
		if ( Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.S) )
		{
			_positionHasChanged = true;
		}
		else if ( Input.GetKey(KeyCode.D) )
			transform.RotateAround( Vector3.zero, Vector3.up, 45 * Time.deltaTime );
		else if ( Input.GetKey(KeyCode.A) )
			transform.RotateAround( Vector3.zero, Vector3.up, -45 * Time.deltaTime );
		else if ( Input.GetKey(KeyCode.W) )
		{
			// W rises at 2 units per second, and S lowers at the same rate.
			pos.y += 2 * Time.deltaTime;
			transform.position = pos;
		}
		else if ( Input.GetKey(KeyCode.S) )
		{
			pos.y -= 2 * Time.deltaTime;
			transform.position = pos;
		}
		else if ( Input.GetKey(KeyCode.Space) )
		{
			// Space fires every collected weapon along its local -up axis at full multiplier, once
			// per frame while held.
			foreach( var wpn in _dronesWeaponsController )
			{
				wpn.MakeShot ( -wpn.transform.up, 1.0f );
			}
		}
		else
		{
			// A frame with none of these keys clears the flag, even one set by a state change
			// above.
			_positionHasChanged = false;
		}
		
		// This runs every frame regardless of input, so after any move the object turns back to
		// face the world origin.
		transform.LookAt( Vector3.zero, Vector3.up );
	}
	
	private void MakeShot( IDroneModel model )
	{
		// A MonoBehaviour is needed to reach the model's hierarchy. Any other model is logged and
		// skipped.
		MonoBehaviour mb = model as MonoBehaviour;
		if ( mb == null )
		{
			Debug.LogError( "can't test shooting on non-MonoBehaviour model" );
			return;
		}
		
		List<Transform> newList = new List<Transform>( mb.gameObject.GetComponentsInChildren<Transform>() );
		// GetComponentsInChildren includes the root, so the list has at least one entry for the
		// fallback to the last transform.
		Transform weaponChild = newList.Find( tr => tr.name.Contains("Weapon") );
		if ( weaponChild == null )
		{
			weaponChild = newList[ newList.Count - 1 ];
		}
		
		// The test bullet is a cube at 0.06 scale, placed at the weapon child. It is pushed with
		// force 150 along the child's forward and destroyed after 3 seconds.
		var testBullet = GameObject.CreatePrimitive( PrimitiveType.Cube );
		testBullet.transform.localScale = 0.06f * Vector3.one;
		
		testBullet.transform.position = weaponChild.position;
		testBullet.transform.rotation = weaponChild.rotation;
		testBullet.AddComponent<Rigidbody>();
		testBullet.rigidbody.AddForce( 150f * testBullet.transform.forward );
		
		Destroy( testBullet, 3f );
	}
}
