/*
 * Moves this object by a multiple of OffsetOwner's local position whenever that position changes,
 * giving a parallax drag.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
  public class ParallaxDrag : MonoBehaviour {
    public Transform OffsetOwner;
    public float Ratio;
    Vector3 _offset;

    private void LateUpdate() {
      if (OffsetOwner.transform.localPosition != _offset) {
        _offset = OffsetOwner.transform.localPosition;
        float extraRatio = Ratio;
        
        if (transform.IsChildOf(OffsetOwner.transform)) {
          // A child already moves with its owner, so one is subtracted; a Ratio of 0.5 becomes
          // -0.5.
          extraRatio -= 1;
        }

        Vector3 newTransform = transform.localPosition;
        newTransform = OffsetOwner.localPosition * extraRatio;
        transform.localPosition = newTransform;
      }
    }
  }
}
