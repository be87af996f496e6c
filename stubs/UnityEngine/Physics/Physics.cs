// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine): ray and box casts really
// intersect the enabled colliders of the active objects in the scene, honouring layer masks, distance and triggers;
// no body is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		Collider m_Collider;
		int m_FaceID;
		Vector3 m_Barycentric;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider, int faceID, Vector3 barycentric)
		{
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
			m_Collider = collider;
			m_FaceID = faceID;
			m_Barycentric = barycentric;
		}

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public Transform transform
		{
			// Always the collider's own transform in this stub. Unity gives the transform of the
			// attached Rigidbody when there is one, so a hit on a child collider of a body reports
			// the child here but the body in Unity.
			get { return m_Collider != null ? m_Collider.transform : null; }
		}

		/// <summary>The index of the triangle hit in a MeshCollider's mesh; -1 for other colliders.</summary>
		public int triangleIndex
		{
			get { return m_FaceID; }
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool queriesHitTriggers { get; set; } = true;

		// The colliders a query may hit.
		static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
		{
			bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (var go in Engine.SceneObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
				foreach (var c in go.LiveComponents())
				{
					if (c is Collider collider && collider.enabled && (hitTriggers || !collider.isTrigger)) yield return collider;
				}
			}
		}

		static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			if (direction.sqrMagnitude == 0f || !(maxDistance > 0f)) yield break;
			direction = direction.normalized;
			foreach (var collider in Colliders(layerMask, triggers))
			{
				var hit = new RaycastHit();
				if (collider.RaycastShape(origin, direction, maxDistance, ref hit)) yield return hit;
			}
		}

		static bool Nearest(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (var hit in Hits(origin, direction, maxDistance, layerMask, triggers))
			{
				if (found && hit.distance >= hitInfo.distance) continue;
				hitInfo = hit;
				found = true;
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		/// <summary>Every collider the ray hits (the nearest hit on each), nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Sorted by distance in this stub. Unity documents no order for the array RaycastAll
			// returns, so code that takes the first element as the nearest hit works here but not
			// reliably in Unity.
			return Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).OrderBy(h => h.distance).ToArray();
		}

		/// <summary>
		/// Whether the box, moved from center along direction up to maxDistance, touches a collider; as in Unity, a
		/// collider the box already touches at the start is not reported.
		/// </summary>
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default(Quaternion), float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) orientation = Quaternion.identity;
			if (direction.sqrMagnitude == 0f || !(maxDistance >= 0f)) return false;
			direction = direction.normalized;
			var start = new PhysicsBox(center, orientation, new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z)));
			if (float.IsInfinity(maxDistance)) maxDistance = 1e6f;
			var swept = start.SweptAlongAxis(direction, maxDistance);
			foreach (var collider in Colliders(layerMask, queryTriggerInteraction))
			{
				if (collider.OverlapsBox(start)) continue;
				if (swept.HasValue)
				{
					if (collider.OverlapsBox(swept.Value)) return true;
					continue;
				}
				// Not along an axis of the box: steps of a quarter of its smallest side, where the moving box's
				// bounds meet the collider's.
				var reach = collider.bounds;
				reach = new Bounds(reach.center, reach.size + start.Bounds.size);
				if (!Span(reach, center, direction, maxDistance, out float from, out float to)) continue;
				float step = Math.Max(1e-3f, 0.5f * Math.Min(start.half[0], Math.Min(start.half[1], start.half[2])));
				for (float moved = from; ; moved += step)
				{
					if (moved > to) moved = to;
					if (collider.OverlapsBox(start.Moved(direction * moved))) return true;
					if (moved >= to) break;
				}
			}
			return false;
		}

		// The stretch of the ray (within 0..maxDistance) inside the box.
		static bool Span(Bounds box, Vector3 origin, Vector3 direction, float maxDistance, out float from, out float to)
		{
			from = 0f;
			to = maxDistance;
			var min = box.min;
			var max = box.max;
			var o = new[] { origin.x, origin.y, origin.z };
			var d = new[] { direction.x, direction.y, direction.z };
			var lo = new[] { min.x, min.y, min.z };
			var hi = new[] { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				from = Math.Max(from, Math.Min(t1, t2));
				to = Math.Min(to, Math.Max(t1, t2));
				if (from > to) return false;
			}
			return true;
		}
	}
}
