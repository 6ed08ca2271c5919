// Stand-in for the Unity engine (not the real engine): colliders, rays against collider bounds, rigidbodies (state only) and cameras with a plain projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
	public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine;
		public PhysicMaterial() { } public PhysicMaterial(string name) { this.name = name; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
	}
	public struct ContactPoint { public Vector3 point { get; set; } public Vector3 normal { get; set; } }
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public GameObject gameObject => collider?.gameObject;
		public Vector3 impactForceSum { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		// World-space box of the collider; subclasses give their shape, others use the renderer's bounds.
		public virtual Bounds bounds { get { var r = GetComponent<Renderer>(); return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero); } }
		public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
			var p = ray.GetPoint(d); var b = bounds; var n = Vector3.zero; float best = float.MaxValue;
			// The normal is the axis of the box face nearest the hit point, unlike Unity, which
			// gives the normal of the collider's real surface.
			for (int i = 0; i < 3; i++) { float a = Math.Abs(p[i] - b.min[i]), c = Math.Abs(p[i] - b.max[i]); if (a < best) { best = a; n = Vector3.zero; n[i] = -1; } if (c < best) { best = c; n = Vector3.zero; n[i] = 1; } }
			hit = new RaycastHit { point = p, distance = d, collider = this, normal = n };
			return true;
		}
		internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++) b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * .5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds => Box(transform, center, size);
	}
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero; public float radius = .5f;
		public override Bounds bounds { get { var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r)); } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero; public float radius = .5f, height = 2; public int direction = 1;
		public override Bounds bounds { get { var s = Vector3.one * (radius * 2); s[direction] = Math.Max(height, radius * 2); return Box(transform, center, s); } }
	}
	/// <summary>
	/// Without a bounds override, rays and overlaps use the Renderer's bounds (or a zero-size box),
	/// while Unity tests the sharedMesh itself.
	/// </summary>
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class CharacterController : Collider
	{
		public float radius = .5f, height = 2; public Vector3 center = Vector3.zero, velocity;
		public CollisionFlags collisionFlags { get; private set; }
		// The park's ground is the plane y = 0: a move never goes below it, and landing on it reports Below.
		public CollisionFlags Move(Vector3 motion)
		{
			velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
			Vector3 p = transform.position + motion;
			// Only Below or None is ever reported, because no other collider is tested; Unity also
			// reports Sides and Above when the controller touches other colliders.
			collisionFlags = p.y <= 0 ? CollisionFlags.Below : CollisionFlags.None;
			if (p.y < 0) p.y = 0;
			transform.position = p;
			return collisionFlags;
		}
		public override Bounds bounds { get { var s = new Vector3(radius * 2, height, radius * 2); return Box(transform, center, s); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = .05f;
		public bool useGravity = true, isKinematic;
		public RigidbodyInterpolation interpolation; public CollisionDetectionMode collisionDetectionMode; public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
		public void AddForce(Vector3 f, ForceMode m) { if (!isKinematic) velocity += m == ForceMode.Impulse ? f / mass : m == ForceMode.VelocityChange ? f : m == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f / mass * Time.fixedDeltaTime; }
		public void AddRelativeForce(Vector3 f, ForceMode m) => AddForce(transform.TransformDirection(f), m);
		/// <summary>
		/// Torque is ignored here, whereas Unity changes the angular velocity.
		/// </summary>
		public void AddTorque(Vector3 t, ForceMode m) { } public void AddRelativeTorque(Vector3 t, ForceMode m) { }
		/// <summary>
		/// Sleeping does nothing and IsSleeping is always false, unlike Unity, where bodies at rest
		/// fall asleep.
		/// </summary>
		public void Sleep() { } public void WakeUp() { } public bool IsSleeping() => false;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4, AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static IEnumerable<Collider> Colliders(int mask)
		{
			foreach (var g in Engine.Live())
				if (g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
					foreach (var c in g.comps) if (c is Collider col && col.enabled && !c.destroyed) yield return col;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
		{
			var l = new List<RaycastHit>();
			foreach (var c in Colliders(mask).ToList()) if (c.Raycast(ray, out var h, max)) l.Add(h);
			return l.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
		{
			var all = RaycastAll(ray, max, mask); hit = all.FirstOrDefault(); return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => Raycast(ray, out _, max, mask);
		public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => Raycast(new Ray(o, d), out hit, max, mask);
		public static bool Raycast(Vector3 o, Vector3 d, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => Raycast(new Ray(o, d), out _, max, mask);
		// Sphere casts test the ray against the colliders' boxes grown by the radius.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
		{
			var l = new List<RaycastHit>();
			foreach (var c in Colliders(mask).ToList())
			{
				var b = c.bounds; b.Expand(radius * 2);
				// The point is the box point closest to the ray at the hit distance, and the
				// normal is just the reversed ray direction; Unity gives the real contact point
				// and surface normal.
				if (b.IntersectRay(ray, out float d) && d <= max) l.Add(new RaycastHit { collider = c, distance = d, point = c.bounds.ClosestPoint(ray.GetPoint(d)), normal = -ray.direction });
			}
			return l.OrderBy(h => h.distance).ToArray();
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
		{ var a = SphereCastAll(ray, radius, max, mask); hit = a.FirstOrDefault(); return a.Length > 0; }
		public static bool SphereCast(Vector3 o, float radius, Vector3 d, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => SphereCast(new Ray(o, d), radius, out hit, max, mask);
		/// <summary>
		/// Only the collider's box is tested, so a sphere can count as overlapping near a box
		/// corner where Unity's shape test would not.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 p, float r, int mask = AllLayers) => Colliders(mask).Where(c => c.bounds.SqrDistance(p) <= r * r).ToArray();
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = .3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
		public Color backgroundColor = new Color(.19f, .3f, .47f, 0);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public float aspect { get { return aspectSet ?? pixelWidth / pixelHeight; } set { aspectSet = value; } }
		float? aspectSet;
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
		public float pixelWidth => rect.width * Screen.width;
		public float pixelHeight => rect.height * Screen.height;
		/// <summary>
		/// The matrix stays identity and never follows fieldOfView, clip planes or aspect, unlike
		/// Unity, which builds it from them; ResetProjectionMatrix below does nothing.
		/// </summary>
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;

		public static Camera main => Engine.Live().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
		public static Camera mainCamera => main;
		public static Camera current => main;
		public static Camera[] allCameras => Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();

		// Viewport (0..1, origin bottom-left, z = distance along the view) <-> camera-local point.
		Vector3 ViewportToLocal(Vector3 v)
		{
			float z = v.z;
			if (orthographic) return new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, z);
			float h = (float)Math.Tan(fieldOfView * .5f * Mathf.Deg2Rad) * z;
			return new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, z);
		}
		Vector3 LocalToViewport(Vector3 l)
		{
			if (orthographic) return new Vector3(l.x / (orthographicSize * aspect) * .5f + .5f, l.y / orthographicSize * .5f + .5f, l.z);
			float h = (float)Math.Tan(fieldOfView * .5f * Mathf.Deg2Rad) * (Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
			return new Vector3(l.x / (h * aspect) * .5f + .5f, l.y / h * .5f + .5f, l.z);
		}
		Vector3 ToWorld(Vector3 l) => transform.position + transform.rotation * l;
		Vector3 ToLocal(Vector3 w) => Quaternion.Inverse(transform.rotation) * (w - transform.position);
		Vector3 ScreenToViewport(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		Vector3 ViewportToScreen(Vector3 v) { var r = pixelRect; return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) => ToWorld(ViewportToLocal(v));
		public Vector3 WorldToViewportPoint(Vector3 w) => LocalToViewport(ToLocal(w));
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewport(s));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreen(WorldToViewportPoint(w));
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) { var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)); return new Ray(o, transform.forward); }
			// The ray starts at the camera position, while Unity starts it on the near clip plane.
			var p = ViewportToWorldPoint(new Vector3(v.x, v.y, 1)); return new Ray(transform.position, p - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewport(s));
		public void ResetProjectionMatrix() { }
	}
}
