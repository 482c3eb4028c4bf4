/*
 * Animates the turret body through its Animator and hinge transforms. Each Start method sets the
 * animator's requiredState integer and stores callbacks. Update fires the shot callback when the
 * do_shot curve rises past a threshold, and it scales animator speed so a shooting loop or
 * prepare-shot clip lasts the requested time. Rotate only records a target. LateUpdate starts the
 * turn once the animator is in a rotation or shooting state, interpolates yaw and pitch over the
 * given duration, applies them to the hinges and calls the begin and targeted callbacks.
 * StartDeath leads to the explosion, and StartSleep, StartIdle and StartShoot restore a dead
 * model.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
[RequireComponent(typeof(Animator))]
public class SentryGunModel : MonoBehaviour, ISentryGunModel
{
	private const string ROTATION_STATE_TAG="rotation";
	private const string SHOOTING_STATE_TAG="shooting";
	private const string PREPARE_SHOT_STATE_TAG="prepare_shot";

	/// <summary>
	/// The first two are lower bounds that StartShoot and SetParameters clamp to. The third is the
	/// level the do_shot curve must cross for a shot to fire.
	/// </summary>
	private const float MINIMAL_SHOT_INTERVAL_SUPPORTED=0.05f;
	private const float MINIMAL_PREPARE_SHOT_DURATION=0.1f;
	private const float MINIMAL_TARGETING_DURATION=0.3f;

	/// <summary>
	/// requiredState selects the controller state, and do_shot is read each frame as a float curve.
	/// </summary>
	private int CONTROLLER_STATE_PARAMETER=Animator.StringToHash("requiredState");
	private int DO_SHOT_CURVE_PARAMETER=Animator.StringToHash("do_shot");

	/// <summary>
	/// Subtracted along the turret's up axis from each target passed to Rotate.
	/// </summary>
	public float WeaponVerticalOffset=1.0f;
	
	public Transform WeaponTransform;
	public Transform YawHingeTransform;
	public Transform PitchHingeTransform;
	public Transform RotationFrame;
	
	/// <summary>
	/// Shots that one loop of the shooting clip stands for; Update stretches the clip over that
	/// many shot intervals.
	/// </summary>
	public int ActualShotsPerAnimationShotLoop=2;
	private float _shotInterval=1.0f;
	
	public float SparksEffectTime=3.0f;
	
	public ComplexExplosion ExplosionController;
	
	private bool _isDead;
	
	/// <summary>
	/// Undoes death. If Explode ran, it reactivates the animator object and rewinds the explosion.
	/// It then re-enables the animator, resets its speed and stops any running sparks.
	/// </summary>
	private void ReanimateIfDead()
	{
		if(_isDead)
		{
			_animator.gameObject.SetActive(true);
			ExplosionController.Rewind();
			_isDead=false;
		}
		
		if(!_animator.enabled)
		{
			_animator.enabled=true;
		}
		
		_animator.speed=1.0f;
		
		if (_sparksEffect!=null)
		{
			if (_sparksEffect.effectsEnabled)
			{
				_sparksEffect.DisableEffects();
			}
		}
	}
	
	private Animator _animator;
	
	private bool _isRotating;
	private bool _needToStartRotatingToNewTarget;
	
	private Vector3 _targetPosition;
	private float _rotationFixedTime;
	private float _prepareShotFixedTime;
	
	private System.Action _onBeginRotation;
	private System.Action _onTargeted;
	private System.Action _onShot;
	
	/// <summary>
	/// Sleep clears all three callbacks, so no pending turn or shot reports back.
	/// </summary>
	public void StartSleep()
	{
		ReanimateIfDead();
		
		_onShot=null;
		_onTargeted=null;
		_onBeginRotation=null;
		_animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)SentryGunModelStates.Sleep);
	}
	
	/// <summary>
	/// Idle clears only the shot callback, so a turn in progress still reports its begin and end.
	/// </summary>
	public void StartIdle()
	{
		ReanimateIfDead();
		
		_onShot=null;
		_animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)SentryGunModelStates.Idle);
	}
	
	public void StartShoot(float shotInterval, System.Action onShot)
	{
		ReanimateIfDead();
		
		_onShot=onShot;
		// Example: a 0.01 s interval is raised to 0.05 s.
		_shotInterval=Mathf.Max(shotInterval, MINIMAL_SHOT_INTERVAL_SUPPORTED);
		_animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)SentryGunModelStates.Shoot);
	}
	
	public void StartDeath()
	{
		_onShot=null;
		_onTargeted=null;
		_onBeginRotation=null;

		_animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)SentryGunModelStates.Death);
		
		// With a sparks component and a positive sparks time, the explosion waits for the sparks
		// coroutine to finish; otherwise it happens at once.
		if (_sparksEffect!=null && SparksEffectTime>float.Epsilon)
		{
			_sparksEffect.EnableEffects(SparksEffectTime, Explode);
		}
		else
		{
			Explode();
		}
	}
	
	private void Explode()
	{
		// Without an explosion controller the death state is set again and _isDead stays false, so
		// reanimation does not reactivate the object.
		if(ExplosionController!=null)
		{
			_animator.gameObject.SetActive(false);
			ExplosionController.Explode();
			GameMessenger.Get<GameplaySoundMessage>().Send(GameplaySoundManager.Sound.SGExplosion, transform.position);
			_isDead=true;
		}
		else
		{
			_animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)SentryGunModelStates.Death);
		}

	}
	
	public void Rotate(Vector3 targetPosition, float duration, System.Action onBeginRotation, System.Action onTargeted)
	{
		_targetPosition=targetPosition-WeaponVerticalOffset*transform.up; // Vertical offset accounts for a turret height
		_rotationFixedTime=duration;
		_onTargeted=onTargeted;
		_onBeginRotation=onBeginRotation;
		// Clearing _isRotating and raising the flag makes LateUpdate start a fresh turn from the
		// current angles when the animator allows it, even if another turn is under way.
		_isRotating=false;
		_needToStartRotatingToNewTarget=true;
	}
	
	public string DebugStatus()
	{
		if(_animator==null)
			return "is destroyed";
		
		return "animator parameter: "+((SentryGunModelStates)_animator.GetInteger(CONTROLLER_STATE_PARAMETER))+"  isRotating: "+_isRotating+"  animator.speed: "+_animator.speed+" rotation timer: "+_timerRotateHorizontal.ToString("0.000")+" target yaw: "+_targetYaw.ToString("0.000")+" target pitch: "+_targetPitch.ToString("0.000");
	}	

	public void SetParameters(float prepareShotFixedTime)
	{
		// Clamped to at least 0.1 s; Awake sets that minimum as the default.
		_prepareShotFixedTime=Mathf.Max(prepareShotFixedTime, MINIMAL_PREPARE_SHOT_DURATION);
	}
	
	private float _currentYaw;
	private float _currentPitch;
	
	private float _initialRotationHorizontal;
	private float _initialRotationVertical;
	
	private float _targetYaw;
	private float _targetPitch;
	
	private float _timeRequiredRotateHorizontal;
	private float _timeRequiredRotateVerical;
	
	private float _timerRotateHorizontal;
	private float _timerRotateVertical;
	
	private float _lastDoShotValue;
	
	private SentryGunSparks _sparksEffect;

	private void Awake()
	{
		_animator=gameObject.GetComponent<Animator>();
		
		SetParameters(MINIMAL_PREPARE_SHOT_DURATION);
		
		_sparksEffect=gameObject.GetComponent<SentryGunSparks>();
	}
	
	private void Update ()
	{
		// The callback fires only on the frame the curve goes from below 0.3 to above it, so each
		// rising edge gives one shot. The stored value is reset to 0 while no callback is set, so
		// the first rise after StartShoot counts.
		if(_onShot!=null)
		{
			var doShot=_animator.GetFloat(DO_SHOT_CURVE_PARAMETER);
			
			if(_lastDoShotValue<MINIMAL_TARGETING_DURATION && doShot>MINIMAL_TARGETING_DURATION)
			{
				_onShot();
			}

			_lastDoShotValue=doShot;
		}
		else
		{
			_lastDoShotValue=0.0f;
		}
		
		var animatorState=_animator.GetCurrentAnimatorStateInfo(0);
		if(animatorState.IsTag(SHOOTING_STATE_TAG))
		{
			// Speed is clip length over wanted duration. Example: a 1 s clip with a 0.1 s interval
			// and 2 shots per loop plays at 1 / 0.2 = 5x.
			var actualShotInterval=_shotInterval*(float)ActualShotsPerAnimationShotLoop;
			_animator.speed=(animatorState.length/actualShotInterval);
		}
		else if(animatorState.IsTag(PREPARE_SHOT_STATE_TAG))
		{
			// Stretches the prepare-shot clip so it lasts _prepareShotFixedTime seconds.
			_animator.speed=(animatorState.length/_prepareShotFixedTime);
		}
		else
		{
			_animator.speed=1.0f;
		}
	}

	private void LateUpdate ()
	{
		// Hinges are left alone while the animator is disabled.
		if(!_animator.enabled) return;
		
		// A new turn may begin only outside transitions, in states tagged rotation or shooting.
		var isInRotationState=!_animator.IsInTransition(0)
			&& (_animator.GetCurrentAnimatorStateInfo(0).IsTag(ROTATION_STATE_TAG)
				||_animator.GetCurrentAnimatorStateInfo(0).IsTag(SHOOTING_STATE_TAG));
		
		if(isInRotationState && _needToStartRotatingToNewTarget && !_isRotating)
		{
			_needToStartRotatingToNewTarget=false;
			SetupAndStartRotation();
			_isRotating=true;
			if(_onBeginRotation!=null)
			{
				_onBeginRotation();
			}
		}
		
		// Once the timer reaches zero, an active turn settles exactly on the target angles and
		// reports through onTargeted.
		if(_timerRotateHorizontal<float.Epsilon && _timerRotateHorizontal<float.Epsilon)
		{
			if(_isRotating)
			{
				_isRotating=false;
				_currentYaw=_targetYaw;
				_currentPitch=_targetPitch;
				if(_onTargeted!=null)
				{
					_onTargeted();
				}
			}
		}
		else if(_isRotating)
		{
			// Timers count down to zero, so the lerp fraction goes from 1 (the initial angle) to 0
			// (the target). Example: with a 1 s duration and 0.25 s left, yaw is three quarters of
			// the way to the target.
			_timerRotateHorizontal=Mathf.Max(0.0f, _timerRotateHorizontal-Time.deltaTime);
			_timerRotateVertical=Mathf.Max(0.0f, _timerRotateVertical-Time.deltaTime);

			_currentYaw=Mathf.LerpAngle(_targetYaw, _initialRotationHorizontal, _timerRotateHorizontal/_timeRequiredRotateHorizontal);
			_currentPitch=Mathf.LerpAngle(_targetPitch, _initialRotationVertical, _timerRotateVertical/_timeRequiredRotateVerical);
		}
		
		// Transform.Rotate adds the angles to the hinges' current pose. Pitch turns about the
		// frame's right axis after it is turned by the current yaw. Frames with zero deltaTime are
		// skipped.
		if(Time.deltaTime>0.0f)
		{
			Vector3 yawRotationAxis=RotationFrame.up;
			YawHingeTransform.Rotate(YawHingeTransform.worldToLocalMatrix*yawRotationAxis, _currentYaw);
		
			Vector3 pitchRotationAxis=Quaternion.AngleAxis(_currentYaw, RotationFrame.up)*RotationFrame.right;
			PitchHingeTransform.Rotate(PitchHingeTransform.worldToLocalMatrix*pitchRotationAxis, _currentPitch);
		}
	}
	
	/// <summary>
	/// Takes the current angles as the start and sets both timers to the fixed duration. It then
	/// solves yaw, and after that solves pitch about the right axis turned by that yaw, with the
	/// weapon's forward turned the same way.
	/// </summary>
	private void SetupAndStartRotation()
	{
		_initialRotationHorizontal=_currentYaw;
		_initialRotationVertical=_currentPitch;
		
		_timeRequiredRotateHorizontal=_timerRotateHorizontal=_rotationFixedTime;
		_timeRequiredRotateVerical=_timerRotateVertical=_rotationFixedTime;
		
		Vector3 yawRotationAxis=RotationFrame.up;
		_targetYaw=CalculateRequiredRotationAngle(YawHingeTransform.position, yawRotationAxis, _targetPosition, WeaponTransform.forward);

		Quaternion yawRotation=Quaternion.AngleAxis(_targetYaw, RotationFrame.up);
		Vector3 pitchRotationAxis=yawRotation*RotationFrame.right;
		_targetPitch=CalculateRequiredRotationAngle(PitchHingeTransform.position, pitchRotationAxis, _targetPosition, yawRotation*WeaponTransform.forward);
	}
	
	/// <summary>
	/// Projects the weapon's forward and the direction to the target onto two axes perpendicular to
	/// the rotation axis. It returns the negated y Euler angle, in degrees, of the rotation between
	/// the two projections.
	/// </summary>
	private float CalculateRequiredRotationAngle(Vector3 rotationOrigin, Vector3 worldRotationAxis, Vector3 targetPoint, Vector3 weaponForward)
	{
		var originToTarget=(targetPoint-rotationOrigin).normalized;
		
		var orthX=Vector3.Cross(worldRotationAxis, Vector3.one).normalized; // NOTE: If rotationAxis is close to (1, 1, 1), we have a problem, but who cares?
		var orthY=Vector3.Cross(worldRotationAxis, orthX);
		
		var weaponLocal=new Vector3(Vector3.Dot(weaponForward, orthX), 0, Vector3.Dot(weaponForward, orthY));
		var directionLocal=new Vector3(Vector3.Dot(originToTarget, orthX), 0, Vector3.Dot(originToTarget, orthY));
		
		var fromTo=Quaternion.FromToRotation(weaponLocal, directionLocal);
		
		return -fromTo.eulerAngles.y;
	}
}
}
