/*
 * Implements every WeaponShotEffect call as a no-op, so a controller can be given an effect that
 * draws nothing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponShotEffectNull : WeaponShotEffect
    {
        public override void Init(float projectileSpeed)
        {
        }

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
        {
        }

        public override void HideTracer()
        {
        }
    }
}
