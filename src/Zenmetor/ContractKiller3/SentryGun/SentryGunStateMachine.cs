/*
 * Defines the events a sentry gun's state machine receives and the state implementations it uses:
 * minigun firing, rocket firing, idle, death and sleep. Each state has Activate, Deactivate and
 * OnEvent. The states drive the animation and sound models they are given and report back through
 * the event triggerer, for example TargetingComplete after a turn locks on. Both firing states run
 * their coroutines on the shared runner and stop them in Deactivate with StopAllCoroutines, which
 * also ends nested coroutines.
 */
using UnityEngine;
using System.Collections;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;

/// <summary>
/// Marker types used as events; each is sent as its shared BaseEvent instance.
/// </summary>
public class SentryGunEvents
{
	public class Alerted:BaseEvent<Alerted> {}
	public class TargetingComplete:BaseEvent<TargetingComplete> {}
	public class LostTarget:BaseEvent<LostTarget> {}
	public class NeedsRetargeting:BaseEvent<NeedsRetargeting> {}
	public class Killed:BaseEvent<Killed> {}
	public class FinalSequenceState:BaseEvent<FinalSequenceState> {}
}

namespace Zenmetor.ContractKiller3.SentryGun
{
internal class ActiveMinigunState : IStateImplementation
{
	private ISentryGunModel _model;
	private ISentryGunSoundModel _soundModel;

	private IStateMachineEventTriggerer _eventTrigger;
	
	private System.Func<Vector3> _rotationTargeter;
	private System.Func<Vector3> _shootingTargeter;
	
	private SentryGunRef _ref;
	
	private ICoroutineRunner _runner;
	
	private SentryGunWeapon_Base _weapon;
	
	/// <summary>
	/// True during a long turn toward the rotation target. While it is set, shots pass 0 instead of
	/// 1 to MakeForwardShot and the aim-adjust loop waits.
	/// </summary>
	private bool _isRotating;
	
	public ActiveMinigunState(ISentryGunModel model, ISentryGunSoundModel soundModel, IStateMachineEventTriggerer eventTrigger, SentryGunWeapon_Base weapon, System.Func<Vector3> rotationTargeter, System.Func<Vector3> shootingTargeter, SentryGunRef sgRef, ICoroutineRunner runner)
	{
		_model=model;
		_soundModel=soundModel;
		_eventTrigger=eventTrigger;
		_rotationTargeter=rotationTargeter;
		_shootingTargeter=shootingTargeter;
		_ref=sgRef;
		_weapon=weapon;
		_runner=runner;
	}
	
	/// <summary>
	/// Starts firing and, in parallel, turns toward the rotation target over the ref's rotation
	/// time. The begin callback marks the turn, and the targeted callback ends it and sends
	/// TargetingComplete.
	/// </summary>
	public void Activate()
	{
		_runner.StartCoroutine(ShootingCoroutine());
		_model.Rotate(_rotationTargeter(),
					_ref.rotation_time,
					delegate()
					{
						_soundModel.StartTurning();
						_isRotating=true;
					},
					delegate()
					{
						LoggerSingleton<SentryGunLogger>.Warn("Model acquired lock.");
						_soundModel.EndTurning();
						_isRotating=false;
						_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
					});
	}
	
	public void Deactivate()
	{
		_soundModel.EndTurning();
		_soundModel.StopSteadySpin();
		_runner.StopAllCoroutines();
	}

	private IEnumerator ShootingCoroutine()
	{
		_runner.StartCoroutine(AdjustTargetingCoroutine());
		
		// Shot callbacks up to and including this count in each burst fire nothing. Example: a
		// 0.05 s interval gives 6, so the eighth callback fires first.
		var skip_shots=(int)(0.3f/_weapon.shotInterval);
		int count;
	
		while(true)
		{
			count=0;
			
			_model.StartShoot(_weapon.shotInterval,
				delegate()
				{
					// The first callback of a burst starts the steady spin sound.
					if(count==0)
					{
						_soundModel.StartSteadySpin();
					}
					
					if(count>skip_shots)
					{
						LoggerSingleton<SentryGunLogger>.Info("Bang!");
						if (!_isRotating)
						{
							_weapon.MakeForwardShot(1.0f);
						}
						else
						{
							_weapon.MakeForwardShot(0.0f);
						}
					}
					
					count++;
				});
			
			// Each burst lasts a random time between the ref's min and max. The gun then spins
			// down and idles for a random pause before the next burst.
			float shooting_duration=Random.Range(_ref.shooting_duration_min, _ref.shooting_duration_max);
			yield return new WaitForSeconds(shooting_duration);
			
			_soundModel.StopSteadySpin();
			_soundModel.SpinDown();
			_model.StartIdle();

			float shooting_interval=Random.Range(_ref.shooting_interval_min, _ref.shooting_interval_max);
			yield return new WaitForSeconds(shooting_interval);
		}
	}
	
	/// <summary>
	/// Between long turns, re-aims at the shooting target every 0.25 s with a 0.25 s turn that has
	/// no callbacks.
	/// </summary>
	private IEnumerator AdjustTargetingCoroutine()
	{
		while(true)
		{
			while(_isRotating)
			{
				yield return null;
			}
			
			_model.Rotate(_shootingTargeter(), 0.25f, null, null);
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// A lost target restarts the long turn toward the new rotation target, with the same callbacks
	/// as Activate.
	/// </summary>
	public void OnEvent(object triggeredEvent)
	{
		if(triggeredEvent is SentryGunEvents.LostTarget)
		{
			_model.Rotate(_rotationTargeter(),
						_ref.rotation_time,
						delegate()
						{
							_soundModel.StartTurning();
							_isRotating=true;
						},
						delegate()
						{
							LoggerSingleton<SentryGunLogger>.Warn("Model acquired lock.");
							_soundModel.EndTurning();
							_isRotating=false;
						
							_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
						});
		}
	}
}

internal class RocketShotState : IStateImplementation
{
	private ISentryGunModel _model;
	private ISentryGunSoundModel _soundModel;
	private IStateMachineEventTriggerer _eventTrigger;
	private SentryGunWeapon_Base _weapon;
	
	private System.Func<Vector3> _targeter;
	private ICoroutineRunner _runner;
	
	private SentryGunRef _ref;

	/// <summary>
	/// _aiming runs from spin-up until the rocket is fired, so Deactivate knows whether
	/// aiming-finished is still owed. _needRetargeting is set by LostTarget.
	/// </summary>
	private bool _aiming;
	private bool _needRetargeting;
	
	public RocketShotState(ISentryGunModel model, ISentryGunSoundModel soundModel, IStateMachineEventTriggerer eventTrigger, ICoroutineRunner runner, System.Func<Vector3> targeter, SentryGunWeapon_Base weapon, SentryGunRef sgRef)
	{
		_model=model;
		_soundModel=soundModel;
		_eventTrigger=eventTrigger;
		_runner=runner;
		_weapon=weapon;
		_targeter=targeter;
		_ref=sgRef;
	}
	
	public void Activate()
	{
		LoggerSingleton<SentryGunLogger>.Warn("Firing state.");
		_needRetargeting=false;
		_runner.StartCoroutine(ShotCoroutine());
	}
	
	private IEnumerator ShotCoroutine()
	{
		// Read once, so every rocket in this activation goes to the same point.
		var targetPoint=_targeter();

		while(true)
		{
			if(_needRetargeting)
			{
				// A pending retarget request is reported again before the next cycle, after which
				// the loop waits one frame.
				_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
				yield return null;
			}
			var doShot=false;
			var first=true;
			
			_aiming=true;
			_soundModel.SpinUp();
			GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, targetPoint);
				
			// Before doShot is set, callbacks only start the steady spin. The first callback after
			// it is set fires the rocket, spins down, idles and ends aiming.
			_model.StartShoot(0.5f,
							delegate()
							{
								if(first)
								{
									_soundModel.StartSteadySpin();
									first=false;
								}
								
								if(doShot)
								{
									doShot=false;
									LoggerSingleton<SentryGunLogger>.Info("Bang!");
									_weapon.MakeShotToTarget(targetPoint, 1.0f);

									_soundModel.StopSteadySpin();
									_soundModel.SpinDown();
									_model.StartIdle();
									
									_aiming=false;
									GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
										
									if(_needRetargeting)
									{
										_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
									}
								}
							});
			
			// doShot is set only after the spin-up time, so the rocket waits for it.
			yield return new WaitForSeconds(_ref.spinup_time);
			
			doShot=true;
			
			float nextShotInterval=Random.Range(_ref.shooting_interval_min, _ref.shooting_interval_max);
			yield return new WaitForSeconds(nextShotInterval);
		}
	}
	
	public void Deactivate()
	{
		_soundModel.StopSteadySpin();
		_soundModel.SpinDown();
		// Sends aiming-finished only when an aiming message is still unmatched.
		if(_aiming)
		{
			GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
		}
		_runner.StopAllCoroutines();
		_aiming=false;
		_needRetargeting=false;
	}
	
	public void OnEvent(object triggeredEvent)
	{
		if(triggeredEvent is SentryGunEvents.LostTarget)
		{
			_needRetargeting=true;
		}
	}
}

/// <summary>
/// Idles the model and ignores every event.
/// </summary>
internal class ShutupState : IStateImplementation
{
	private ISentryGunModel _model;
	
	public ShutupState(ISentryGunModel model)
	{
		_model=model;
	}
	
	public void Activate()
	{
		_model.StartIdle();
	}
	
	public void Deactivate()
	{
	}
	
	public void OnEvent(object triggeredEvent)
	{
	}
}

/// <summary>
/// Plays the death animation and sound and ignores further events.
/// </summary>
internal class DeathState : IStateImplementation
{
	private ISentryGunModel _model;
	private ISentryGunSoundModel _soundModel;
		
	public DeathState(ISentryGunModel model, ISentryGunSoundModel soundModel)
	{
		_model=model;
		_soundModel=soundModel;
	}
	
	public void Activate()
	{
		_model.StartDeath();
		_soundModel.Die();
	}
	
	public void Deactivate()
	{
	}
	
	public void OnEvent(object triggeredEvent)
	{
	}
}

internal class SleepState : IStateImplementation
{
	private ISentryGunModel _model;
	private ISentryGunSoundModel _soundModel;
	
	public SleepState(ISentryGunModel model, ISentryGunSoundModel soundModel)
	{
		_model=model;
		_soundModel=soundModel;
	}
	
	public void Activate()
	{
		_model.StartSleep();
	}
	
	/// <summary>
	/// Leaving sleep activates the sound model.
	/// </summary>
	public void Deactivate()
	{
		_soundModel.Activate();
	}
	
	public void OnEvent(object triggeredEvent)
	{
	}
}
}
