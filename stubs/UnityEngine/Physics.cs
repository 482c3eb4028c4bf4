// Stand-in for the Unity engine: colliders, rigidbodies, joints and Physics queries.
// Nothing is simulated: the components keep what the code sets and the queries hit nothing.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum CollisionDetectionMode
	{
		ContinuousDynamic = 2
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public PhysicMaterial sharedMaterial { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		internal Bounds LocalToWorld(Vector3 center, Vector3 size)
		{
			return MeshRenderer.TransformBounds(new Bounds(center, size), transform);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return LocalToWorld(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds { get { return LocalToWorld(center, Vector3.one * (radius * 2f)); } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }

		/// <summary>
		/// In this stub velocity changes at once and torque is added straight to angularVelocity;
		/// Unity applies forces in the next physics step and uses the inertia tensor for torque.
		/// </summary>
		Vector3 Change(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse: return force / m;
				case ForceMode.VelocityChange: return force;
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				default: return force / m * Time.fixedDeltaTime;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			velocity += Change(force, mode);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(transform.TransformDirection(force), mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			angularVelocity += Change(torque, mode);
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			AddTorque(transform.TransformDirection(torque), mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}
	}

	public struct JointLimits
	{
		public float min { get; set; }
		public float max { get; set; }
	}

	public struct SoftJointLimit
	{
		public float limit { get; set; }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
	}

	public class FixedJoint : Joint
	{
	}

	public class HingeJoint : Joint
	{
		public JointLimits limits { get; set; }
	}

	public class CharacterJoint : Joint
	{
		public SoftJointLimit lowTwistLimit { get; set; }
		public SoftJointLimit highTwistLimit { get; set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// Every query in this stub hits nothing: both Raycast overloads give false with a default
		/// hit, and the array queries give empty arrays, whereas Unity tests the scene's colliders.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return new RaycastHit[0];
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return new Collider[0];
		}

		/// <summary>
		/// No pair is recorded here, as nothing collides; Unity makes the two colliders skip each
		/// other.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
		}
	}
}
