/*
 * Draws each shot as a trail fetched from the bullet trail manager, flashed between the muzzle and
 * the end of the shot.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponShotEffectTrail : WeaponShotEffect
    {

        public GameObject ProjectileTrailPrefab;

        private BulletTrail projectileTrail;

    public override void Init(float projectileSpeed)
        {

        }

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
        {
            // A trail is requested on every shot, and the field keeps only the latest one.
            projectileTrail = BulletTrailManager.instance.GetBulletTrail(ProjectileTrailPrefab);
            if (projectileTrail != null)
            {
                projectileTrail.Blink(position, position + direction * distance);
            }
        }

        public override void HideTracer()
        {
            if (projectileTrail != null)
            {
                // Only the most recently fetched trail is deactivated.
                projectileTrail.gameObject.SetActive(false);
            }
        }
    }
}
