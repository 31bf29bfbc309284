// Stand-in for Unity's physics. Not rebuilt: a non-kinematic Rigidbody moves by its velocity each fixed
// step, with its drag, and forces change that velocity; no gravity, no collision detection. Raycasts meet
// box, sphere and capsule colliders (a capsule as its box). Contacts come from the host (Host.Contact).
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Physics.Raycast asks the Intersect override of each collider it finds for a hit and keeps
	/// the nearest, while Rigidbody state changes only through its force calls and its internal
	/// Step.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public float maxAngularVelocity { get; set; } = 7f;
		public Vector3 centerOfMass { get; set; }
		public Vector3 position { get { return transform.position; } }
		bool sleeping;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			sleeping = false;
			velocity += Change(force, mode);
		}
		/// <summary>
		/// The position is ignored: Unity also adds the torque that the offset from the centre of
		/// mass produces, so an off-centre push never spins the body in this stub.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			// Torque is divided by mass alone, where Unity uses the body's inertia tensor.
			angularVelocity += Change(transform.TransformDirection(torque), mode);
		}
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }

		/// <summary>The velocity change that a force (over one fixed step) or an impulse makes.</summary>
		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			return mode == ForceMode.Impulse ? amount / mass : amount * (Time.fixedDeltaTime / mass);
		}

		internal void Step(float dt)
		{
			if (isKinematic || sleeping)
				return;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			float spin = angularVelocity.magnitude;
			if (spin > maxAngularVelocity)
			{
				angularVelocity *= maxAngularVelocity / spin;
				spin = maxAngularVelocity;
			}
			transform.position += velocity * dt;
			float angle = spin * dt * Mathf.Rad2Deg;
			if (angle > 0f)
				transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentsInParent<Rigidbody>(true).FirstOrDefault(); } }
		/// <summary>
		/// A box at the transform's position, sized by its lossy scale, where Unity gives the world
		/// bounds of the collider's own shape.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.up;
			return false;
		}

		/// <summary>A ray against a box in this collider's local space; no hit from inside.</summary>
		internal bool IntersectBox(Vector3 center, Vector3 size, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			Vector3 lo = transform.InverseTransformPoint(origin) - center;
			Vector3 ld = transform.InverseTransformPoint(origin + dir) - center - lo;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; ++i)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(ld[i]) < 1e-8f)
				{
					// Parallel to this pair of faces: a miss when outside them.
					if (Mathf.Abs(lo[i]) > half)
						far = float.NegativeInfinity;
					continue;
				}
				float t1 = (-half - lo[i]) / ld[i], t2 = (half - lo[i]) / ld[i];
				if (Mathf.Min(t1, t2) > near)
				{
					near = Mathf.Min(t1, t2);
					axis = i;
				}
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			Vector3 n = Vector3.zero;
			n[axis] = -Mathf.Sign(ld[axis]);
			normal = transform.TransformDirection(n).normalized;
			distance = near;
			return near >= 0f && near <= far && !float.IsInfinity(near);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) { return IntersectBox(center, size, origin, dir, out distance, out normal); }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			float along = Vector3.Dot(c - origin, dir), gap = (c - origin - dir * along).sqrMagnitude;
			distance = along - Mathf.Sqrt(Mathf.Max(r * r - gap, 0f));
			normal = (origin + dir * distance - c).normalized;
			return gap <= r * r && distance >= 0f;
		}
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			Vector3 size = Vector3.one * radius * 2f;
			size[direction] = Mathf.Max(height, radius * 2f);
			return IntersectBox(center, size, origin, dir, out distance, out normal);
		}
	}
	public struct WheelHit
	{
		public Vector3 point;
	}

	/// <summary>Grounded unless the host says otherwise; its pose is its transform's.</summary>
	public class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public bool isGrounded { get; set; } = true;
		public float rpm
		{
			get
			{
				var body = attachedRigidbody;
				// Derived from the body's speed along the wheel's forward axis, where Unity
				// reports the simulated spin of the wheel.
				return body == null ? 0f : Vector3.Dot(body.velocity, transform.forward) / (2f * Mathf.PI * radius) * 60f;
			}
		}
		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation;
		}
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { point = transform.position - transform.up * radius };
			return isGrounded;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
	}

	/// <summary>A contact as seen from one side: the other collider and the relative velocity.</summary>
	public class Collision
	{
		public Collider collider { get; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }

		public Collision(Collider self, Collider other)
		{
			collider = other;
			var mine = self.attachedRigidbody;
			var theirs = other.attachedRigidbody;
			relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
			Vector3 a = self.transform.position, b = other.transform.position;
			// The normal points at this side, against the way it ran into the other.
			Vector3 normal = relativeVelocity.sqrMagnitude > 0f ? -relativeVelocity.normalized : (a - b).sqrMagnitude > 0f ? (a - b).normalized : Vector3.up;
			contacts = new[] { new ContactPoint { point = (a + b) * 0.5f, normal = normal, thisCollider = self } };
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		/// <summary>The nearest enabled collider of the mask's layers (triggers too) that the ray meets within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			if (direction.sqrMagnitude == 0f)
				return false;
			Vector3 dir = direction.normalized;
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
					&& c.Intersect(origin, dir, out float d, out Vector3 n) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = n };
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask); }
		/// <summary>
		/// Empty body: Unity stops contacts between the two colliders, while this stub records
		/// nothing.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
	}

	public struct LayerMask
	{
		// The layers the game names, at fixed indices.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Vehicle", "Driver", "Ground", "Destructible", "DestructibleSmall", "Vehicle_Traffic", "Shadows" };
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
