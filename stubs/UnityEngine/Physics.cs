// Stand-in for the Unity engine's physics (UnityEngine.Physics): colliders as boxes and capsules in
// world space, and ray and line casts against them. Nothing moves by physics.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>The distance along the ray where it enters the collider's bounds, if it does.</summary>
		internal bool Cast(Ray ray, out float distance)
		{
			// Casts against the unrotated world-axis box of WorldBounds, unlike Unity, which casts
			// against the rotated box or the capsule shape itself.
			Bounds b = WorldBounds;
			Vector3 min = b.min, max = b.max;
			float tMin = 0f, tMax = float.MaxValue;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) { if (o < min[i] || o > max[i]) return false; continue; }
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			// A ray that starts inside the box hits it at distance 0. Unity's Physics.Raycast
			// instead ignores a collider around its origin.
			distance = tMin;
			return true;
		}

		/// <summary>Where on the collider's texture a point on it lies: across its box in x and y, as a quad's UV.</summary>
		internal virtual Vector2 TextureCoord(Vector3 point)
		{
			// Unity gives a texture coordinate only for mesh colliders and zero for others, but
			// here every collider gets one.
			Bounds b = WorldBounds;
			return new Vector2((point.x - b.min.x) / b.size.x, (point.y - b.min.y) / b.size.y);
		}

		/// <summary>A ray cast against this collider only.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !Cast(ray, out d) || d > maxDistance) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			hitInfo.textureCoord = TextureCoord(hitInfo.point);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds WorldBounds { get { return new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale))); } }

		internal override Vector2 TextureCoord(Vector3 point)
		{
			Vector3 local = transform.InverseTransformPoint(point) - center;
			return new Vector2(local.x / size.x + 0.5f, local.y / size.y + 0.5f);
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		internal override Bounds WorldBounds { get { return new Bounds(transform.TransformPoint(center), BoxCollider.Abs(Vector3.Scale(new Vector3(radius * 2f, height, radius * 2f), transform.lossyScale))); } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Vector2 textureCoord { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				float d;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Cast(ray, out d) || d > best) continue;
				best = d; found = true;
				hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
				hit.textureCoord = c.TextureCoord(hit.point);
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
		}
	}
}
