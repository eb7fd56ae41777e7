// Stand-in for Unity's PhysicsScene, Physics, RaycastHit and RaycastCommand (not the real engine): the
// members src/ calls. Not a physics engine: queries test the world bounds of the enabled colliders of
// active objects in the scene; a cast is a ray against those bounds grown by the cast shape's half
// extents; a ray does not hit a collider it starts inside of or on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public static class Physics
	{
		/// <summary>Every layer but 2, "Ignore Raycast".</summary>
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public struct RaycastCommand
	{
		public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers)
		{
			this.from = from;
			this.direction = direction;
			this.distance = distance;
			this.layerMask = layerMask;
		}

		public Vector3 from { get; set; }
		public Vector3 direction { get; set; }
		public float distance { get; set; }
		public int layerMask { get; set; }
	}

	public static class PhysicsSceneExtensions
	{
		public static PhysicsScene GetPhysicsScene(this Scene scene) => new(scene);
	}

	/// <summary>The physics of one scene: it sees only that scene's colliders.</summary>
	public struct PhysicsScene
	{
		const float Skin = 1e-4f;
		readonly Scene _scene;

		internal PhysicsScene(Scene scene) => _scene = scene;

		public bool IsValid() => _scene.IsValid();
		public bool IsEmpty() => !Colliders(Physics.AllLayers, QueryTriggerInteraction.Collide).Any();

		/// <summary>Nothing moves: the stand-in has no forces or velocities.</summary>
		public void Simulate(float step) { }

		public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Cast(origin, direction, default, maxDistance, layerMask, queryTriggerInteraction).Count > 0;

		public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			First(Cast(origin, direction, default, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

		public int Raycast(Vector3 origin, Vector3 direction, RaycastHit[] raycastHits, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Fill(Cast(origin, direction, default, maxDistance, layerMask, queryTriggerInteraction), raycastHits);

		public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			First(Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

		public int SphereCast(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Fill(Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask, queryTriggerInteraction), results);

		public bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			First(Cast((point1 + point2) * 0.5f, direction, CapsuleExtents(point1, point2, radius), maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

		public int CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Fill(Cast((point1 + point2) * 0.5f, direction, CapsuleExtents(point1, point2, radius), maxDistance, layerMask, queryTriggerInteraction), results);

		public bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			First(Cast(center, direction, BoxExtents(halfExtents, orientation), maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

		public int BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Fill(Cast(center, direction, BoxExtents(halfExtents, orientation), maxDistance, layerMask, queryTriggerInteraction), results);

		public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			OverlapCapsule(position, position, radius, results, layerMask, queryTriggerInteraction);

		/// <summary>The colliders whose bounds come within <paramref name="radius"/> of the segment.</summary>
		public int OverlapCapsule(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Fill(Colliders(layerMask, queryTriggerInteraction).Where(c => SqrDistance(c.bounds, point0, point1) <= radius * radius).ToList(), results);

		/// <summary>The colliders whose bounds meet the world box around the oriented box.</summary>
		public int OverlapBox(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Bounds box = new(center, BoxExtents(halfExtents, orientation) * 2f);
			return Fill(Colliders(layerMask, queryTriggerInteraction).Where(c => box.Intersects(c.bounds)).ToList(), results);
		}

		IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Scene scene = _scene;
			return GameObject.All
				.Where(g => g.scene == scene && g.activeInHierarchy && ((1 << g.layer) & layerMask) != 0)
				.SelectMany(g => g.GetComponents<Collider>())
				.Where(c => c.enabled && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore));
		}

		/// <summary>Every hit of the ray on the collider bounds grown by <paramref name="grow"/>, nearest first.</summary>
		List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 grow, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			var hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (Collider collider in Colliders(layerMask, queryTriggerInteraction))
			{
				// Slab test: the ray enters the box at the largest near-plane distance over the three axes.
				Bounds b = collider.bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = 0;
				for (int i = 0; i < 3; i++)
				{
					float min = b.center[i] - b.extents[i] - grow[i], max = b.center[i] + b.extents[i] + grow[i];
					if (direction[i] == 0f)
					{
						if (origin[i] < min || origin[i] > max)
						{
							exit = float.NegativeInfinity;
						}
						continue;
					}
					float t0 = (min - origin[i]) / direction[i], t1 = (max - origin[i]) / direction[i];
					if (Math.Min(t0, t1) > enter)
					{
						enter = Math.Min(t0, t1);
						axis = i;
					}
					exit = Math.Min(exit, Math.Max(t0, t1));
				}
				if (enter > Skin && enter <= exit && enter <= maxDistance)
				{
					Vector3 normal = default;
					normal[axis] = direction[axis] > 0f ? -1f : 1f;
					hits.Add(new RaycastHit
					{
						point = origin + direction * enter - normal * grow[axis],
						normal = normal,
						distance = enter,
						collider = collider,
					});
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hit)
		{
			hit = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		static int Fill<T>(List<T> found, T[] results)
		{
			int count = Math.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, count);
			return count;
		}

		static Vector3 CapsuleExtents(Vector3 point1, Vector3 point2, float radius)
		{
			Vector3 extents = default;
			for (int i = 0; i < 3; i++)
			{
				extents[i] = Math.Abs(point2[i] - point1[i]) * 0.5f + radius;
			}
			return extents;
		}

		/// <summary>Half extents of the world box around a box of <paramref name="halfExtents"/> turned by <paramref name="orientation"/>.</summary>
		static Vector3 BoxExtents(Vector3 halfExtents, Quaternion orientation)
		{
			Vector3 extents = default;
			for (int j = 0; j < 3; j++)
			{
				Vector3 axis = default;
				axis[j] = halfExtents[j];
				axis = orientation * axis;
				for (int i = 0; i < 3; i++)
				{
					extents[i] += Math.Abs(axis[i]);
				}
			}
			return extents;
		}

		/// <summary>Squared distance from the segment to the box; it is convex along the segment, so a ternary search finds it.</summary>
		static float SqrDistance(Bounds b, Vector3 start, Vector3 end)
		{
			float lo = 0f, hi = 1f;
			for (int n = 0; n < 40; n++)
			{
				float m0 = lo + (hi - lo) / 3f, m1 = hi - (hi - lo) / 3f;
				if (SqrDistance(b, start + (end - start) * m0) <= SqrDistance(b, start + (end - start) * m1))
				{
					hi = m1;
				}
				else
				{
					lo = m0;
				}
			}
			return SqrDistance(b, start + (end - start) * lo);
		}

		static float SqrDistance(Bounds b, Vector3 point) => (b.ClosestPoint(point) - point).sqrMagnitude;
	}
}
