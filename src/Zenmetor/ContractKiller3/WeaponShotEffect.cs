/*
 * Abstract base for shot visuals. Init gets the projectile speed before any tracer is drawn,
 * DrawTracer runs once per shot, and HideTracer hides what is showing. Start and OnDestroy are
 * empty virtuals that subclasses can extend.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponShotEffect : MonoBehaviour
    {
        public abstract void Init(float projectileSpeed);

        public abstract void DrawTracer(Vector3 position, Vector3 direction, float distance);

        public abstract void HideTracer();

        protected virtual void Start() { }

        protected virtual void OnDestroy() { }
    }
}
