/*
 * Produces a wandering aim point around a moving target. StartAiming stores a callback that
 * returns the target, and a coroutine recomputes TargetPosition each frame by offsetting that
 * point sideways and vertically with layered Perlin noise. DeviationCurve sets the size of the
 * offset across the aiming time. Once the given duration has elapsed, the completion callback runs
 * once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SniperAiming : MonoBehaviour
    {
        public Transform Origin;
        public Transform DebugGizmo;
        [Range(1,10)]
        public int NoiseDetails = 1;
        public float BaseFrequency = 1f;
        public Vector2 DeviationBounds = new Vector2(1f, 1f);
        public AnimationCurve DeviationCurve;

        public Vector3 TargetPosition { get; private set; }

        private Func<Vector3> _targeter;
        private float _duration = 4f;
        private float _time;
        /// <summary>
        /// StartAiming does not reset this, so the noise continues smoothly from one aiming run to
        /// the next.
        /// </summary>
        private float _cumulativeTime;
        private Action _onAimingComplete;
        private float _seed;

        public void Awake()
        {
            // Random integer from -1000 to 999, used as the noise row so that separate instances
            // drift differently.
            _seed = UnityEngine.Random.Range(-1000, 1000);
        }

        public void StartAiming(Func<Vector3> targeter, float duration, Action onAimingComplete)
        {
            if (targeter == null)
            {
                throw new ArgumentNullException("targeter");
            }

            // Only _time restarts, and earlier coroutines are not stopped here; a call made while
            // aiming leaves two loops advancing the same fields.
            _time = 0;
            _targeter = targeter;
            _duration = duration;

            _onAimingComplete = onAimingComplete;
            StartCoroutine(TargetCoroutine());
        }

        public void StopAiming()
        {
            StopAllCoroutines();
        }

        IEnumerator TargetCoroutine()
        {

            // The first update comes one frame after StartAiming, because the loop yields before
            // sampling.
            while (_time < _duration)
            {
                yield return null;
                UpdateTarget();
                _time += Time.deltaTime;
                _cumulativeTime += Time.deltaTime;
            }

            OnAimingComplete();

            // This loop runs only if the completion callback set _time below _duration again, for
            // example through StartAiming. It keeps updating the target without advancing _time.
            while (_time < _duration)
            {
                yield return null;
                UpdateTarget();
                _cumulativeTime += Time.deltaTime;
            }
        }

        void UpdateTarget()
        {
            var xDeviation = SampleNoise(_cumulativeTime, 0 + _seed, BaseFrequency, NoiseDetails) * DeviationBounds.x;
            var yDeviation = SampleNoise(_cumulativeTime, 1 + _seed, BaseFrequency, NoiseDetails) * DeviationBounds.y;

            // The curve is stretched over the aiming run: with a duration of 4 and a last key at
            // time 1, _time 2 samples the curve at 0.5. The curve needs at least one key.
            var maximumTime = DeviationCurve.keys[DeviationCurve.keys.Length-1].time;
            var deviation = new Vector2(xDeviation, yDeviation) * DeviationCurve.Evaluate(_time * maximumTime / _duration);

            var pivot = _targeter();

            var directionToPivot = Origin.position - pivot;
            // Crossing with world up gives a horizontal unit vector perpendicular to the line from
            // target to Origin, so x deviation is sideways as seen from Origin. The vector is zero
            // when Origin is straight above or below the target.
            var leftDirectionToPivot = Vector3.Cross(Vector3.up, directionToPivot).normalized;

            var deviationVector = Vector3.up * deviation.y + leftDirectionToPivot * deviation.x;
            TargetPosition = pivot + deviationVector;
            
            if (DebugGizmo != null)
            {
                DebugGizmo.position = TargetPosition;
            }
        }

        void OnAimingComplete()
        {
            if (_onAimingComplete != null)
            {
                _onAimingComplete();
            }
        }

        /// <summary>
        /// Sums octaves of Perlin noise mapped to about -1..1, each at half the amplitude and twice
        /// the frequency of the one before. With 3 octaves the result stays roughly within ±1.75.
        /// </summary>
        float SampleNoise(float x, float y, float baseFrequency, int octaves)
        {
            float value = 0;
            float amplitude = 1f;
            float frequency = baseFrequency;

            for (int i = 0; i < octaves; i++)
            {
                value += (Mathf.PerlinNoise(x * frequency, y * frequency) * 2 - 1) * amplitude;
                amplitude *= 0.5f;
                frequency *= 2;
            }

            return value;
        }
    }
}
