/*
 * Drives the drone's visual body. Integer animator states cover sleep, idle, firing and death.
 * LateUpdate steers the root toward a move target with acceleration and braking, pitches the body
 * from its speed and speed change, and points the weapon at a locked target. StartMove arms a move
 * and LateUpdate runs it frame by frame, calling the arrival callback once. Death switches the
 * animator object off behind an explosion, and the next StartSleep or StartIdle brings it back.
 */
using UnityEngine;
using Zenmetor.Destructible;
using System;

namespace Zenmetor.ContractKiller3.Drone
{
    [RequireComponent(typeof(Animator))]
    public class DroneModel : MonoBehaviour, IDroneModel
    {
        private const string PREPARE_SHOT_STATE_TAG = "prepare_shot";

        private const float MINIMAL_SHOT_INTERVAL_SUPPORTED = 0.05f;
        private const float MINIMAL_PREPARE_SHOT_DURATION = 0.1f;
        private const float MINIMAL_TARGETING_DURATION = 0.3f;

        // all serialized states
        public Transform WeaponTransform;
        public Transform RootTransform;  // transfom compoonent

        /// <summary>
        /// Set by Explode and cleared by ReanimateIfDead.
        /// </summary>
        private bool _isDead;

        public ComplexExplosion Explosion; //explosion to be shown on death

        private Action _onArrived;

        public int ActualShotsPerAnimationShotLoop = 2;

        // need for converting to Animator 
        private int CONTROLLER_STATE_PARAMETER = Animator.StringToHash("requiredState");

        // animator
        private Animator _animator;

        // drone's fields
        private float _speed = 1f; //probolby not const 
        /// <summary>
        /// Maximum tilt change in degrees per second.
        /// </summary>
        private float _angleSpeed = 100f;
        /// <summary>
        /// Height of the idle bob applied each frame while not moving.
        /// </summary>
        private float _verticalDiversity = 0.001f;

        /// <summary>
        /// Unit heading used for movement and as the reference for the tilt axis.
        /// </summary>
        private Vector3 _direction = Vector3.forward;
        private Actor.Actor _target;

        /// <summary>
        /// StartMove sets it equal to the speed.
        /// </summary>
        private float _acceleration = 1f;

        private Vector3 _targetPosition;
        private bool _isMoving;
        /// <summary>
        /// Current tilt in degrees, kept within ±30.
        /// </summary>
        private float _angle;
        private float _currentSpeed;

        // prepare a drone model for usage
        private void ReanimateIfDead()
        {
            // Revival rewinds the explosion and reactivates the animator object, then forces speed
            // 1 so states play at normal rate.
            if (_isDead)
            {
                Explosion.Rewind();

                _animator.gameObject.SetActive(true);
                _isDead = false;
            }
            if (_animator.enabled == false)
            {
                _animator.enabled = true;
            }
            _animator.speed = 1f;
        }

        /// <summary>
        /// StartSleep and StartIdle revive a dead model first; StartDeath does not.
        /// </summary>
        public void StartSleep()
        {
            ReanimateIfDead();
            _animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)DroneModelStates.Sleep);
        }

        public void StartIdle()
        {
            ReanimateIfDead();
            _animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)DroneModelStates.Idle);
        }

        public void StartDeath()
        {
            _animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)DroneModelStates.Death);
            Explode();
        }

        /// <summary>
        /// Because acceleration equals speed, reaching full speed from rest takes about one second;
        /// e.g. speed 4 gives acceleration 4 and a braking distance of 16/8 = 2 units. The motion
        /// itself happens in LateUpdate.
        /// </summary>
        public void StartMove(Vector3 target, float speed, Action onArrived)
        {
            
            _targetPosition = target;
            
            _speed = speed;
            _acceleration = speed;
            
            _isMoving = true;
            _onArrived = onArrived;
            
            Vector3 deltaPosition = _targetPosition - RootTransform.position;
            _direction = deltaPosition.normalized;
        }

        public void StartFiring(Action onFinished)
        {
            // all action is transfered to Weapon controller
            // here only animation button is pressed
            _animator.SetInteger(CONTROLLER_STATE_PARAMETER, (int)DroneModelStates.Firing);
        }

        /// <summary>
        /// Passing null stops the aiming in LateUpdate, leaving the weapon at its last rotation.
        /// </summary>
        public void LockTarget(Actor.Actor target)
        {
            _target = target;
        }

        void Explode()
        {
            // switch on explosion object
            Explosion.Explode();
            // set drone state dead = true
            _isDead = true;
            // turn off animator component so that expolosion is not rewinded
            _animator.gameObject.SetActive(false);
        }

        #region Debug
        public string DebugStatus()
        {
            if (_animator == null)
            {
                return "is destroyed";
            }
            return "animator parameter: " + (DroneModelStates)_animator.GetInteger(CONTROLLER_STATE_PARAMETER);
        }
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Starts with a level root, so the initial heading is the root's forward.
        /// </summary>
        void Awake()
        {
            _animator = GetComponent<Animator>();
            
            RootTransform.rotation = UnityEngine.Quaternion.identity;
            _direction = RootTransform.forward;
        }

        void Update()
        {
            
        }
        
        void LateUpdate()
        {
            
            if (_target != null)
            {
                Vector3 deltaPosition = (_target.transform.position - WeaponTransform.position).normalized;

                // Builds a rotation whose local up axis points away from the target, so the
                // weapon's down axis faces it; its forward is the horizontal axis perpendicular to
                // the aim line.
                WeaponTransform.transform.rotation = Quaternion.LookRotation(Vector3.Cross(deltaPosition, Vector3.up).normalized, -deltaPosition);
            }
            
            //calculation of vertical angle
            float oldCurrentSpeed = _currentSpeed;

            Vector3 deltaVector = _targetPosition - RootTransform.position;
            float sign = 1;
            // Braking starts once the remaining distance is within v²/(2a); at speed 4 and
            // acceleration 4 that is any distance of 2 units or less.
            if (deltaVector.magnitude <= (_currentSpeed * _currentSpeed) / ( 2 * _acceleration))
            {
                sign = -1;
            }

            
            if (_isMoving)
            {
                
                // Adds one frame of acceleration, toward the target or away from it when braking,
                // to the current velocity; the new speed is the result's length clamped to the
                // maximum speed.
                _direction = _direction * _currentSpeed + deltaVector.normalized * _acceleration * Time.deltaTime * sign;
                _currentSpeed = Mathf.Clamp(_direction.magnitude, 0, _speed);
                _direction.Normalize();
                // If the heading turns away from the target, it is pointed straight at the target
                // again.
                if (Vector3.Dot(_direction, deltaVector) < 0)
                {
                    _direction = deltaVector;
                }
                
                // When this frame's step would reach or pass the target, or speed drops to 0, the
                // root snaps onto the target, movement ends and onArrived runs once.
                if (_currentSpeed * Time.deltaTime >= deltaVector.magnitude || _currentSpeed == 0)
                {
                    _currentSpeed = 0;
                    
                    _isMoving = false;
                    
                    RootTransform.position += deltaVector;
                    oldCurrentSpeed = 0;
                    if (_onArrived != null)
                    {
                        _onArrived();
                    }
                }
                RootTransform.position += _direction * _currentSpeed * Time.deltaTime;
            }
            else
            {
                
                // Idle bob: a per-frame vertical offset of sin(real time) times the bob height.
                RootTransform.position += Vector3.up * Mathf.Sin(Time.realtimeSinceStartup) *_verticalDiversity;
            }
            
            //angle
            float currentAngleVelocity = ((_currentSpeed - oldCurrentSpeed) * 180) * 20 / (_speed);
            //time
            float timeToBrake = (deltaVector.magnitude) / (_speed * _speed / (2 * _acceleration));
            //sign to rebalance weight
            float rebalanceSign = (timeToBrake > 1) ? 1 : -1;
            
            float calculatedAngle = _currentSpeed * 2 * rebalanceSign * Mathf.Clamp01(timeToBrake);
            
            float targetAngle = calculatedAngle + currentAngleVelocity;
            
            // Tilt moves toward the target angle at up to 100 degrees per second; at 0.02 s per
            // frame that is 2 degrees, and a smaller gap is closed at once.
            if (_angleSpeed*Time.deltaTime > Mathf.Abs(targetAngle - _angle))
            {
                _angle = targetAngle;
            } else
            {
                _angle += Mathf.Sign(targetAngle - _angle) * _angleSpeed * Time.deltaTime;
            }
            
            _angle = Mathf.Clamp(_angle, -30, 30);

            
            // Rotating about the horizontal axis perpendicular to the heading pitches the body
            // forward or back.
            Quaternion addeedRotation = Quaternion.AngleAxis(_angle, Vector3.Cross(Vector3.up, _direction));
            RootTransform.rotation = Quaternion.identity * addeedRotation;
        }
        #endregion
    }
}
