/*
 * Drives every scene object that has an ISentryGunModel component from this test object, with no
 * game logic involved. Start gathers the models once. Each Update first sends any pending state
 * request to all models, then asks them to rotate toward this object while its position flag is
 * set, then reads WASD to orbit this object around the world origin or move it up and down. In the
 * Shoot state, each model's shot callback spawns a physics sphere from that model's weapon
 * transform, and the first model's callback also measures the time between shots.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.SentryGun;

public class Test_SentryGun_ModelController : MonoBehaviour 
{
	/// <summary>
	/// Passed to every model as the interval when the Shoot state starts.
	/// </summary>
	private float _shotIntervalRequested = 0.5f;
	
	private List<ISentryGunModel> _sentryGunControllers;
	private SentryGunModelStates _requestedState;
	private bool _isStateChangeRequested = false;
	
	private bool _positionHasChanged = false;
	
	/// <summary>
	/// Rotation time, in seconds, passed to every model's Rotate call.
	/// </summary>
	private float _targetingFixedTime = 5.0f;
	/// <summary>
	/// Passed once to each SentryGunModel in Start.
	/// </summary>
	private float _prepareShootingFixedTime = 1.0f;
	private bool _isRotating = false;
	
	private float _lastShotTimeStamp = 0f;
	private float _lastShotDuration = 0f;
	
	private void Start()
	{
		// find controllers
		_sentryGunControllers = new List<ISentryGunModel>();
		
		// Scans every GameObject returned by the search and keeps those whose first component
		// implementing the interface is not null.
		var allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject gameObject in allObjects)
		{
			var controller = gameObject.GetComponent(typeof(ISentryGunModel)) as ISentryGunModel;
			if (controller != null)
			{
				_sentryGunControllers.Add(controller);
			}
			
			// A null controller fails this type test, so objects without a model are skipped.
			if (controller is SentryGunModel)
			{
				(controller as SentryGunModel).SetParameters(_prepareShootingFixedTime);
			}
		}
	}
	
	private void Update()
	{
		if (_isStateChangeRequested)
		{
			_positionHasChanged = true;
	
			_isStateChangeRequested = false;
			switch(_requestedState)
			{
				case SentryGunModelStates.Sleep:
					
					foreach (var sgController in _sentryGunControllers) 
					{
						sgController.StartSleep();
					}
						
					break;
				case SentryGunModelStates.Idle:
					
					foreach (var sgController in _sentryGunControllers) 
					{
						sgController.StartIdle();
					}
					
					break;
				case SentryGunModelStates.Shoot:
					
					for(int i = 0; i < _sentryGunControllers.Count; i++) 
					{
						var sgController = _sentryGunControllers[i];
						// A C# for loop shares one variable across iterations, so each callback
						// needs its own copy; without it, every callback would read the final
						// value of i, which equals Count.
						var index = i;
					
						sgController.StartShoot(_shotIntervalRequested, () => 
						{
							MakeShot(_sentryGunControllers[index]);
							// Only the first model's shots are timed. The first shot just records
							// a stamp, and each later shot stores the seconds since the one
							// before.
							if (index == 0)
							{
								if (_lastShotTimeStamp != 0)
								{
									_lastShotDuration = Time.realtimeSinceStartup - _lastShotTimeStamp;
								}
								_lastShotTimeStamp = Time.realtimeSinceStartup;
							}
						});
					}
				
					break;
				case SentryGunModelStates.Dead:
					
					foreach (var sgController in _sentryGunControllers) 
					{
						sgController.StartDeath();
					}
					
					break;
				default: 
					break;
			}
		}
		
		// Rotate is called on every frame while the flag is set. A key release sets it; on the
		// next frame this block rotates once toward the new position, and then the idle branch
		// below clears the flag.
		if (_positionHasChanged)
		{
			// waiting before finish state change to able create shot after unit's rotate
			var index = 0;
			foreach (var sgController in _sentryGunControllers) 
			{
				if (index == 0)
				{
						sgController.Rotate(transform.position, _targetingFixedTime, () => 
						{ 
							_isRotating = true;
						}
						, () => 
						{ 
							_isRotating = false;
						}
					);
				}
				else
				{
					sgController.Rotate(transform.position, _targetingFixedTime, null, null);
				}
					
				++index;
			}
		}

		// test movement
		Vector3 pos = transform.position;
		// Releases are tested before held keys, so the frame a key comes up only raises the flag
		// and does not move the object.
		if (Input.GetKeyUp (KeyCode.S) 
			|| Input.GetKeyUp (KeyCode.A) 
			|| Input.GetKeyUp (KeyCode.W) 
			|| Input.GetKeyUp (KeyCode.D))
		{
			_positionHasChanged = true;
		}
		else if (Input.GetKey (KeyCode.D))
		{
			// A and D orbit the world origin's vertical axis at 45 degrees per second, while W and
			// S move the object up or down at 2 units per second.
			transform.RotateAround(Vector3.zero, Vector3.up, 45f * Time.deltaTime);
		}
		else if (Input.GetKey (KeyCode.A))
		{
			transform.RotateAround(Vector3.zero, Vector3.up, -45f * Time.deltaTime);
		}
		else if (Input.GetKey (KeyCode.W))
		{
			pos.y += 2f * Time.deltaTime;
			transform.position = pos;
		}
		else if (Input.GetKey (KeyCode.S))
		{
			pos.y -= 2f * Time.deltaTime;
			transform.position = pos;
		}
		else
		{
			_positionHasChanged = false;
		}
		
		
		// Runs on every frame, after any movement, so the object always faces the origin.
		transform.LookAt(Vector3.zero, Vector3.up);
	}
	
	/// <summary>
	/// Works only for models that are MonoBehaviours, because the spawn point is taken from the
	/// model's child transforms.
	/// </summary>
	private void MakeShot( ISentryGunModel model)
	{
		MonoBehaviour model_mb = model as MonoBehaviour;
		if (model_mb == null)
		{
			Debug.LogError("can't test shooting on non-MonoBehaviour model");
			return;
		}
		
		{List<Transform> ltr = new List<Transform> ( model_mb.gameObject.GetComponentsInChildren<Transform>());
		// GetComponentsInChildren includes the model's own Transform, so the list is never empty
		// and the fallback index stays valid.
		Transform tWeapon = ltr.Find(tr=>tr.name.Contains( "Weapon")); //сложно оставить "Weapon" - это ключ к нужному трансформу
		if (tWeapon == null)
			tWeapon = ltr[ltr.Count - 1];	// самый глубокий из найденных
		
		// The sphere is 0.06 in scale, is pushed with a force of 150 along the weapon's forward
		// axis, and is destroyed after 3 seconds.
		GameObject go = GameObject.CreatePrimitive (PrimitiveType.Sphere);
		go.transform.localScale = 0.06f * Vector3.one;
		go.transform.position = tWeapon.position;
		go.transform.rotation = tWeapon.rotation;
		go.AddComponent<Rigidbody> ();
		go.rigidbody.AddForce (150 * go.transform.forward);
		GameObject.Destroy (go, 3f);}
	}
}
