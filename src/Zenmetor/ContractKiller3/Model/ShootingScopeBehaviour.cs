/*
 * Plays the scope's pre-shoot, start, loop and stop clips on its Animation component, but only
 * while zoomed. Init stores the fire type, the shot interval from the fire rate and the pre-shoot
 * ramp length. SetShooting and ShotOccured start clips and arm timers. Update advances them by
 * Env.realTime.Delta: it counts down the start clip, moves repeating fire into the shot loop once
 * no other clip is in the way, and ramps the pre-shoot loop's speed.
 */
using Zenmetor;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    [RequireComponent(typeof(Animation))]
    public class ShootingScopeBehaviour : MonoBehaviour
    {
        public AnimationClip loopPreShootAnimation;
        public AnimationClip startShootAnimation;
        public AnimationClip loopShootAnimation;
        public AnimationClip stopShootAnimation;

        /// <summary>
        /// Seconds left of the start-shot clip; while above 0 the loop clip is held back and the
        /// start clip is not restarted.
        /// </summary>
        float _timeByStart = 0.0f;
        /// <summary>
        /// Seconds since the pre-shoot loop started, driving its speed ramp.
        /// </summary>
        float _timeFromStart = 0.0f;

        float _shotInteval = 1f;
        bool _isShooting;
        FireType _fireType;

        float _lengthPreShoot;

        public void Init(FireType fireType, float fireRate, float lengthPreShot)
        {
            _fireType = fireType;
            _shotInteval = Utils.GetShotInterval(fireRate);
            _lengthPreShoot = lengthPreShot != 0 ? lengthPreShot : 0f;
        }

        public void ShotOccured(bool zooming)
        {
            // Shots are ignored when not zoomed, and for OnRepeat weapons also unless
            // SetShooting(true) is in effect.
            if (!zooming || (!_isShooting && _fireType == FireType.OnRepeat))
            {
                return;
            }
            // The start clip restarts only when its countdown is over, it is not already playing,
            // and the shot loop is not running.
            if (_timeByStart <= 0.0f && startShootAnimation != null && !animation.IsPlaying(startShootAnimation.name))
            {
                if (loopShootAnimation == null || !animation.IsPlaying(loopShootAnimation.name))
                {
                    _timeByStart = startShootAnimation.length;
                    animation.Play(startShootAnimation.name);
                }
            }
        }

        public void SetShooting(bool isShooting, bool zooming)
        {
            // The flag is stored even when not zoomed, so ShotOccured sees it later.
            _isShooting = isShooting;
            if (!zooming)
            {
                return;
            }

            if (isShooting && loopPreShootAnimation != null)
            {
                // Resets the speed ramp so the pre-shoot loop starts from speed 0 in Update.
                _timeFromStart = 0f;
                animation.Play(loopPreShootAnimation.name);
            }
            else if (!isShooting && _fireType == FireType.OnRepeat && stopShootAnimation != null)
            {
                animation.Play(stopShootAnimation.name);
            }
        }

        void OnEnable()
        {
            _timeByStart = 0f;
            _timeFromStart = 0f;
            // Re-enabling clears both timers and restores unit scale.
            transform.localScale = Vector3.one;
        }

        void Update()
        {
            if (_timeByStart > 0)
            {
                _timeByStart -= Env.realTime.Delta;
                if (_timeByStart <= 0.0f)
                {
                    _timeByStart = 0;
                }
            }

            // The shot loop only takes over for repeating fire, after the start clip's countdown
            // ends, while some clip is playing, and never over the pre-shoot or stop clip.
            if (animation.isPlaying && _fireType == FireType.OnRepeat && _timeByStart <= 0f && loopShootAnimation != null && !animation.IsPlaying(loopShootAnimation.name))
            {
                if (loopPreShootAnimation == null || !animation.IsPlaying(loopPreShootAnimation.name))
                {
                    if (stopShootAnimation == null || !animation.IsPlaying(stopShootAnimation.name))
                    {
                        animation.Play(loopShootAnimation.name);
                        // One loop cycle per shot: a 0.5 s clip with a 0.1 s shot interval plays
                        // at speed 5.
                        animation[loopShootAnimation.name].speed = loopShootAnimation.length / _shotInteval;
                    }
                }
            }

            _timeFromStart += Env.realTime.Delta;
            if (loopPreShootAnimation != null && animation.IsPlaying(loopPreShootAnimation.name) && _lengthPreShoot > 0f)
            {
                // Ramp: with _lengthPreShoot 2 the clip runs at 0.25 after 0.5 s and reaches 1 at
                // 2 s, then stays clamped there.
                animation[loopPreShootAnimation.name].speed = Mathf.Clamp01(_timeFromStart / _lengthPreShoot);
            }
        }
    }
}
