using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tests in the xz plane whether a point lies within distance and within a cone around forward.
	/// The cone is widened at its apex by side strips, so it has a base of baseWidth.
	/// </summary>
	public class VisionCone : MonoBehaviour
	{
		#region Private Fields
		const string OBJECT_NAME = "WatchingTransform";

		float _visibleDistanceSqr; // squared distance to watching object
		float _visibleHalfAngleCos; // cos of half angle that we can see
		float _accessoryAngleTan; // tan of angle that makes accessory segment
		float _visibleBaseWidth;  // width of accessory segment
		#endregion

		#region Public methods

		public static VisionCone Create()
		{
			var go = new GameObject(OBJECT_NAME);
			return go.AddComponent<VisionCone>();
		}

		/// <summary>
		/// angle is the full cone angle in degrees, and baseWidth is the full base width, which is
		/// stored halved. sin(angle/2) must differ from baseWidth/(2*distance). Example: distance
		/// 10, baseWidth 2, angle 90 gives tan = 0.707/(0.707-0.1), about 1.165.
		/// </summary>
		public void SetVisibleParameters(float distance, float baseWidth, float angle)
		{
			_visibleHalfAngleCos = Mathf.Cos(0.5f * angle * Mathf.Deg2Rad);
			_visibleDistanceSqr = distance * distance;
			_visibleBaseWidth = 0.5f * baseWidth;
			float sinhalfangle = Mathf.Sin(0.5f * angle * Mathf.Deg2Rad);
			_accessoryAngleTan = _visibleHalfAngleCos / (sinhalfangle - _visibleBaseWidth / distance);
		}

		public bool IsPointInCone(Vector3 target)
		{
			Vector3 myDirection = target - transform.position;
			// Height differences are ignored, so only horizontal distance and direction count.
			myDirection.y = 0; // flatten into xz plane

			// distance to target must be less than vision distance (squared)
			if (myDirection.sqrMagnitude > _visibleDistanceSqr)
			{
				return false;
			}

			// get cos of angle between watching direction and direction 
			// from watching object to me:
			Vector3 normalizedForward = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
			Vector3 normalizedMyDirection = myDirection.normalized;
			float cosangle = Vector3.Dot(normalizedForward, normalizedMyDirection);

			// Points more than 90 degrees from forward are rejected, even inside the side strips.
			if (cosangle < 0)
			{
				return false;
			}
			// Between the cone's half-angle and 90 degrees, a point still passes if it is inside a
			// side strip. Here localX is the signed sideways offset along the right-hand axis, and
			// localZ is the forward distance.
			if (cosangle < _visibleHalfAngleCos)
			{
				// I may be in accessory segment

				// let's find intersections of y = {A^(-1)x, y = -A^(-1)x} and straight line x = c
				// A = _accessoryAngleTan, 
				// c1 = myDirection.x - _visibleBaseWidth, c2 = myDirection.x + _visibleBaseWidth
				// y1 = A^(-1) c, y2 = -A^(-1) c
				// if the point is inside one of the accessory segments then 
				// y1 > myDirection.z for right accessory segment 
				// and y2 < myDirection.z for left accessory segment
				// other two cases y1 < myDirection.z and  y2 > myDirection.z
				// do  x-coordinate to determine what part of circle it is in
				
				// so multiply both inequalities by A to avoid unnecessary division
				float localX = Vector3.Dot(myDirection, new Vector3(normalizedForward.z, 0, -normalizedForward.x));
				float localZ = Vector3.Dot(myDirection, normalizedForward);
				if (_accessoryAngleTan * (localX - _visibleBaseWidth) > localZ)
					return false;
				if (-_accessoryAngleTan * (localX + _visibleBaseWidth) > localZ)
					return false;
			}

			//found!
			return true;
		}

		#endregion
	}
}
