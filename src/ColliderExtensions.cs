using System;
using UnityEngine;

namespace LoG
{
	/// <summary>
	/// World-space shapes of colliders read from their transforms.
	/// </summary>
	public static class ColliderExtensions
	{
		/// <summary>
		/// The world-space box around the collider's box turned and scaled by its transform.
		/// </summary>
		public static Bounds GetOrientedBounds(this BoxCollider collider)
		{
			return GetOrientedBounds(collider.transform, collider.center, collider.size);
		}

		/// <summary>
		/// The world-space box around the mesh's local bounds turned and scaled by the transform.
		/// </summary>
		public static Bounds GetOrientedBounds(this MeshCollider collider)
		{
			Bounds local = collider.sharedMesh != null ? collider.sharedMesh.bounds : default;
			return GetOrientedBounds(collider.transform, local.center, local.size);
		}

		private static Bounds GetOrientedBounds(Transform transform, Vector3 center, Vector3 size)
		{
			// Each scaled local axis, turned into world space, adds its length along every world axis to
			// the extents. For example, a unit box turned 45 degrees about Y is sqrt(2) wide in X and Z.
			Vector3 scale = transform.lossyScale;
			Vector3 extents = default;
			for (int axis = 0; axis < 3; axis++)
			{
				Vector3 half = default;
				half[axis] = size[axis] * 0.5f * scale[axis];
				Vector3 world = transform.rotation * half;
				for (int i = 0; i < 3; i++)
				{
					extents[i] += Math.Abs(world[i]);
				}
			}
			return new Bounds(transform.TransformPoint(center), extents * 2f);
		}

		/// <summary>
		/// Moves the transform of the collider's attached rigidbody to the rigidbody's pose.
		/// </summary>
		public static void UpdateTransformFromAttachedRigidbody(this Collider collider)
		{
			Rigidbody body = collider.attachedRigidbody;
			if (body != null)
			{
				body.transform.position = body.position;
				body.transform.rotation = body.rotation;
			}
		}
	}
}
