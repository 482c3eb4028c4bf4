/*
 * Rotates a hit indicator toward the source of each projectile that hits the player. The source
 * position is mapped into HUD camera space, and the angle of that direction sets the Z rotation.
 * The HUDElementVisibility found in a child is then snapped visible and left to fade out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HitDirection : MonoBehaviour,
        MessagePlayerHitByProjectile.ISubscriber
    {
        HUDElementVisibility _visibility;
        Camera _hudCamera;

        #region MessagePlayerHitByProjectile.ISubscriber implementation

        public void OnPlayerHittedByProjectile(Vector3 sourcePos)
        {
            float distance;
            bool inFrontOfCamera;
            Vector3 dir = Utils.TransformCoordFromMainCameraSpace(_hudCamera, sourcePos, out distance, out inFrontOfCamera);
            transform.rotation = Quaternion.Euler(0f, 0f, GetAngleFromDir(dir) * Mathf.Rad2Deg);

            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
        }
        #endregion

        void Awake()
        {
            _visibility = GetComponentInChildren<HUDElementVisibility>();
            _hudCamera = Utils.FindHUDCamera();

            GameMessenger.Get<MessagePlayerHitByProjectile>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Atan alone covers -90 to 90 degrees, so π is added for the left half. For example, (-1,
        /// 1) gives atan(-1) = -π/4; adding π gives 3π/4, or 135°. A zero x returns 0.
        /// </summary>
        float GetAngleFromDir(Vector2 dir)
        {
            float angle = 0;
            if (dir.x != 0)
            {
                angle = Mathf.Atan(dir.y / dir.x);
                if (dir.x < 0)
                    angle += Mathf.PI;
            }
            return angle;
        }
    }
}
