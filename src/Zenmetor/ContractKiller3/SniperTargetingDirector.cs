/*
 * Loops a sniper sequence without end. It aims at Target with the laser on for AimingDuration,
 * boosts for BoostDuration, then switches the laser off and waits PauseDuration before aiming
 * again. Each step starts the next from a callback, so the cycle continues only while SniperAiming
 * and LaserSight invoke those callbacks.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SniperTargetingDirector : MonoBehaviour
    {
        public LaserSight LaserSight;
        public SniperAiming SniperTargeting;
        public Transform Target;
        public float AimingDuration = 5f;
        public float BoostDuration = 2f;
        public float PauseDuration = 3f;

        // Use this for initialization
        void Start()
        {
            BeginAim();
        }

        void BeginAim()
        {
            LaserSight.Switch(true);
            // The lambda reads Target.position on every update, so a moving target is followed.
            SniperTargeting.StartAiming(() => Target.position, AimingDuration, OnAimingComplete);
        }

        void OnAimingComplete()
        {
            BeginBoost();
        }

        void BeginBoost()
        {
            LaserSight.PlayBoost(BoostDuration, () => { LaserSight.PlayUnBoost(); BeginPause(); });
        }

        void BeginPause()
        {
            LaserSight.Switch(false);
            StartCoroutine(WaitCoroutine(PauseDuration, () => BeginAim()));
        }

        IEnumerator WaitCoroutine(float duration, System.Action onTimeCame)
        {
            yield return new WaitForSeconds(duration);
            onTimeCame();
        }
    }
}
