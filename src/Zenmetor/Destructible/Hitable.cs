/*
 * Component that links a collider's object to a Destructible and names its surface type.
 */
using UnityEngine;

namespace Zenmetor.Destructible
{
    //put this object on all body colliders, that only destructibles could have
    public class Hitable : MonoBehaviour
    {
        public enum SurfaceType
        {
            Stone = 0,
            Flesh,
            Metal,
            Wood,
            Custom1,
            Custom2,
            Custom3,
            Custom4,
            Custom5,
            Custom6,
            Custom7
        }

        public SurfaceType surfaceType;

		[HideInInspector]
        public Destructible destructible;

        private void OnEnable()
        {
            // Unity's overloaded bool test treats a missing or destroyed object as false;
            // assigning null replaces such a reference with a real null.
            if( !destructible )
            {
                destructible = null;
            }
        }
    }
}
