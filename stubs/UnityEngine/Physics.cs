// Stand-in for Unity's physics. Not rebuilt: a non-kinematic Rigidbody moves by its velocity each fixed
// step, with its drag, and forces change that velocity; no gravity, no collision detection. Raycasts meet
// box, sphere and capsule colliders (a capsule as its box). Contacts come from the host (Host.Contact).
using System;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public float maxAngularVelocity { get; set; } = 7f;
		public Vector3 centerOfMass { get; set; }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		bool sleeping;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			sleeping = false;
			float step = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (step / mass); break;
				case ForceMode.Acceleration: velocity += force * step; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwards = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 away = transform.position - position;
			if (away.magnitude <= radius)
				AddForce((away.normalized + Vector3.up * upwards).normalized * force * (1f - away.magnitude / Math.Max(radius, 0.0001f)), mode);
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque / (mode == ForceMode.Impulse ? mass : 1f) : torque * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f);
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Step(float dt)
		{
			if (isKinematic || sleeping)
				return;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity)
				angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position += velocity * dt;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0f)
				transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
		}
	}

	public class PhysicMaterial : Object { public float bounciness { get; set; } public float dynamicFriction { get; set; } public float staticFriction { get; set; } }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentsInParent<Rigidbody>(true).FirstOrDefault(); } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Vector3 ClosestPoint(Vector3 position) { return transform.position; }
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
					if (Mathf.Abs(lo[i]) > half)
						break;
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
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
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
	public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } public bool convex { get; set; } }

	public struct JointSpring { public float spring; public float damper; public float targetPosition; }
	public struct WheelFrictionCurve { public float extremumSlip; public float extremumValue; public float asymptoteSlip; public float asymptoteValue; public float stiffness; }
	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float force, forwardSlip, sidewaysSlip;
	}

	/// <summary>Grounded unless the host says otherwise; its pose is its transform's.</summary>
	public class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; }
		public WheelFrictionCurve forwardFriction { get; set; }
		public WheelFrictionCurve sidewaysFriction { get; set; }
		public float mass { get; set; } = 20f;
		public float wheelDampingRate { get; set; } = 0.25f;
		public float forceAppPointDistance { get; set; }
		public Vector3 center { get; set; }
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public bool isGrounded { get; set; } = true;
		public float rpm
		{
			get
			{
				var body = attachedRigidbody;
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
			hit = new WheelHit { point = transform.position - transform.up * radius, normal = Vector3.up, forwardDir = transform.forward, sidewaysDir = transform.right };
			return isGrounded;
		}
		public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	/// <summary>A contact as seen from one side: the other collider, its body and the relative velocity.</summary>
	public class Collision
	{
		public Collider collider { get; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }
		public Vector3 impulse { get { return relativeVelocity * (rigidbody != null ? rigidbody.mass : 1f); } }

		public Collision(Collider self, Collider other)
		{
			collider = other;
			var mine = self.attachedRigidbody;
			var theirs = other.attachedRigidbody;
			relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
			Vector3 a = self.transform.position, b = other.transform.position;
			// The normal points at this side, against the way it ran into the other.
			Vector3 normal = relativeVelocity.sqrMagnitude > 0f ? -relativeVelocity.normalized : (a - b).sqrMagnitude > 0f ? (a - b).normalized : Vector3.up;
			contacts = new[] { new ContactPoint { point = (a + b) * 0.5f, normal = normal, thisCollider = self, otherCollider = other } };
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(origin, direction, out _, maxDistance, layerMask); }
		/// <summary>The nearest enabled collider of the mask's layers that the ray meets within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default(RaycastHit);
			if (direction.sqrMagnitude == 0f)
				return false;
			Vector3 dir = direction.normalized;
			bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger)
					&& c.Intersect(origin, dir, out float d, out Vector3 n) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = n };
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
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
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
				if (NameToLayer(n) >= 0)
					mask |= 1 << NameToLayer(n);
			return mask;
		}
	}
}
