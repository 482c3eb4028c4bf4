/*
 * Contract for weapon effects: play, stop, show or hide, and BindTo, which parents the effect and
 * snaps it to the parent's origin and rotation.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponVisualEffect : MonoBehaviour
	{
		public abstract void Play();
		public abstract void Stop();
		public abstract void SetVisible(bool visible);
		
		public virtual void BindTo(Transform parent)
        {
            transform.parent = parent;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
    }
}
