/*
 * Spins the barrel transform through a ramp-up, full-speed and ramp-down cycle, and switches
 * looping sounds to match each phase. Callers request a phase and its duration with SetNextState.
 * LateUpdate commits that request, and the next Update advances the phase timer and rotates the
 * transform. The sound instances are created in Awake from the id fields and disposed in
 * OnDestroy. isCanStart and isShooting report the committed state, not the pending one.
 */
using UnityEngine;
using Zenmetor.SoundManager;

public class WeaponBarrelRotate : MonoBehaviour
{
    [System.Serializable]
    public enum Direction
    {
        XAxisLeft,
        XAxisRight,
        YAxisLeft,
        YAxisRight,
        ZAxisLeft,
        ZAxisRight
    }

    public enum State
    {
        None,
        Start,
        Shoot,
        Stop
    }

    public AnimationCurve startRotateCurve;
    public AnimationCurve endRotateCurve;
    public WeaponBarrelRotate.Direction rotationAxis;

    public string rotation_start_sound_id;
    public string rotation_charged_sound_id;
    public string rotation_stop_sound_id;
    private ISoundEffectInstance rotation_start_sound;
    private ISoundEffectInstance rotation_charged_sound;
    private ISoundEffectInstance rotation_stop_sound;

    /// <summary>
    /// Pending request; LateUpdate compares it with _currentState and commits it only through the
    /// transitions it allows.
    /// </summary>
    private State _nextState = State.None;
    /// <summary>
    /// Duration of the current ramp; Start and Stop share it, and each SetNextState call overwrites
    /// it.
    /// </summary>
    private float _stateEndTime;

    private State _currentState;
    /// <summary>
    /// Seconds into the ramp; it counts up during Start and down during Stop, so a ramp-down can
    /// begin part-way along.
    /// </summary>
    private float _currentStateTime;
    private float _maxRotateSpeed;

    /// <summary>
    /// Degrees per second at a curve value of 1; Update multiplies it by the curve value and the
    /// frame time.
    /// </summary>
    public void SetMaxRotateSpeed(float maxRotateSpeed)
    {
        _maxRotateSpeed = maxRotateSpeed;
    }

    /// <summary>
    /// Only _currentState is reset, so Update stops rotating at once; a pending _nextState is still
    /// committed by the next LateUpdate.
    /// </summary>
    public void StopSound()
    {
        _currentState = State.None;
        if (rotation_start_sound != null)
        {
            rotation_start_sound.Stop();
        }
        if (rotation_charged_sound != null)
        {
            rotation_charged_sound.Stop();
        }
        if (rotation_stop_sound != null)
        {
            rotation_stop_sound.Stop();
        }
    }

    /// <summary>
    /// Sets the requested phase and its duration; nothing changes until LateUpdate commits the
    /// request.
    /// </summary>
    public void SetNextState(State newState, float stateEndTime)
    {
        _nextState = newState;
        _stateEndTime = stateEndTime;
    }

    public bool isCanStart
    {
        get
        {
            return _currentState == State.None || _currentState == State.Stop;
        }
    }

    public bool isShooting
    {
        get
        {
            return _currentState == State.Shoot;
        }
    }

    void Awake()
    {
        _currentStateTime = 0f;
        _currentState = State.None;
        _nextState = State.None;

        // A sound is created only when its id is set; every later use checks for null, so an empty
        // id means that phase is silent.
        if (!string.IsNullOrEmpty(rotation_start_sound_id))
        {
            rotation_start_sound = SoundManager.Instance.GetEffectInstance(rotation_start_sound_id);
        }

        if (!string.IsNullOrEmpty(rotation_stop_sound_id))
        {
            rotation_stop_sound = SoundManager.Instance.GetEffectInstance(rotation_stop_sound_id);
        }

        if (!string.IsNullOrEmpty(rotation_charged_sound_id))
        {
            rotation_charged_sound = SoundManager.Instance.GetEffectInstance(rotation_charged_sound_id);
        }
    }

    void OnDestroy()
    {
        if (rotation_start_sound != null)
        {
            rotation_start_sound.Dispose();
            rotation_start_sound = null;
        }

        if (rotation_stop_sound != null)
        {
            rotation_stop_sound.Dispose();
            rotation_stop_sound = null;
        }

        if (rotation_charged_sound != null)
        {
            rotation_charged_sound.Dispose();
            rotation_charged_sound = null;
        }
    }

    void Update()
    {
        if (_currentState == State.None)
        {
            return;
        }

        float rotationSpeedValue = 0f;
        switch (_currentState)
        {
            case State.Start:
                _currentStateTime += Time.deltaTime;
                // The curve is sampled at normalized time; with _stateEndTime 0.5, after 0.25 s it
                // is evaluated at 0.5.
                rotationSpeedValue = startRotateCurve.Evaluate(Mathf.Clamp01(_currentStateTime / _stateEndTime));
                if (_currentStateTime >= _stateEndTime)
                {
                    if (rotation_start_sound != null) { rotation_start_sound.Stop(); }
                    if (rotation_charged_sound != null) { rotation_charged_sound.Play(); }
                    if (rotation_stop_sound != null) { rotation_stop_sound.Stop(); }

                    // Moves on to Shoot only if no other request arrived; a Stop requested during
                    // spin-up is kept.
                    if (_nextState == _currentState) { _nextState = State.Shoot; }
                }
                else
                {
                    if (rotation_start_sound != null) { rotation_start_sound.Play(); }
                }

                break;
            case State.Stop:
                _currentStateTime -= Time.deltaTime;
                // The time runs backwards, so the curve input climbs from 0 toward 1 as the barrel
                // slows.
                rotationSpeedValue = endRotateCurve.Evaluate(1f - Mathf.Clamp01(_currentStateTime / _stateEndTime));
                if (_currentStateTime <= 0f)
                {
                    if (rotation_start_sound != null) { rotation_start_sound.Stop(); }
                    if (rotation_charged_sound != null) { rotation_charged_sound.Stop(); }
                    if (rotation_stop_sound != null) { rotation_stop_sound.Stop(); }

                    // Once the timer reaches zero the state returns to None, and Update then skips
                    // rotation entirely.
                    _nextState = State.None;
                }
                else
                {
                    if (rotation_stop_sound != null) { rotation_stop_sound.Play(); }
                    if (rotation_start_sound != null) { rotation_start_sound.Stop(); }
                    if (rotation_charged_sound != null) { rotation_charged_sound.Stop(); }
                }

                break;
            case State.Shoot:
                // Full speed, so the barrel turns at _maxRotateSpeed degrees per second.
                rotationSpeedValue = 1f;
                {
                    if (rotation_charged_sound != null) { rotation_charged_sound.Play(); }
                    if (rotation_stop_sound != null) { rotation_stop_sound.Stop(); }
                    if (rotation_start_sound != null) { rotation_start_sound.Stop(); }
                }
                break;
        }

        // Rotate takes an angle in degrees around the chosen local axis, so the frame's angle is
        // speed times deltaTime.
        transform.Rotate(GetRotateDirection(), _maxRotateSpeed * rotationSpeedValue * Time.deltaTime);
    }

    /// <summary>
    /// Runs after Update, so a request made during a frame takes effect for the next frame's
    /// Update.
    /// </summary>
    void LateUpdate()
    {
        if (_nextState == _currentState)
        {
            return;
        }

        switch (_nextState)
        {
            case State.Start:
                if (_currentState == State.None)
                {
                    _currentState = _nextState;
                    // Starting from rest resets the timer; restarting from Stop keeps it, so
                    // spin-up continues from the current ramp-down point.
                    _currentStateTime = 0f;
                }
                else if (_currentState == State.Stop)
                {
                    _currentState = _nextState;
                }
                break;
            case State.Stop:
                if (_currentState == State.Start)
                {
                    _currentState = _nextState;
                }
                else if (_currentState == State.Shoot)
                {
                    _currentState = _nextState;
                    // Stopping from Shoot starts the countdown at the full duration, so the
                    // ramp-down begins at full speed.
                    _currentStateTime = _stateEndTime;
                }
                break;
            default:
                // Any other request, such as Shoot or None, is committed without conditions.
                _currentState = _nextState;
                break;
        }
    }

    /// <summary>
    /// Each Left value maps to the negative axis and each Right value to the positive one; any
    /// other value falls back to Vector3.up.
    /// </summary>
    private Vector3 GetRotateDirection()
    {
        switch (rotationAxis)
        {
            case WeaponBarrelRotate.Direction.XAxisLeft:
                return Vector3.left;
            case WeaponBarrelRotate.Direction.XAxisRight:
                return Vector3.right;
            case WeaponBarrelRotate.Direction.YAxisLeft:
                return Vector3.down;
            case WeaponBarrelRotate.Direction.YAxisRight:
                return Vector3.up;
            case WeaponBarrelRotate.Direction.ZAxisLeft:
                return Vector3.back;
            case WeaponBarrelRotate.Direction.ZAxisRight:
                return Vector3.forward;
            default:
                return Vector3.up;
        }
    }
}
