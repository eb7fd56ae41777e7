// Stand-in for Unity's colliders, Rigidbody and Mesh (not the real engine): the members src/ calls.
// A collider's bounds are the world-space box around its local shape box, read from its transform.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The first Rigidbody on this object or a parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>The box around the shape, in the collider's local space.</summary>
		internal abstract Bounds LocalBounds { get; }

		/// <summary>The world-space box around the eight corners of the local box.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Vector3 e = local.extents;
				Bounds world = new(transform.TransformPoint(local.center), Vector3.zero);
				for (int k = 0; k < 8; k++)
				{
					world.Encapsulate(transform.TransformPoint(local.center + new Vector3((k & 1) == 0 ? -e.x : e.x, (k & 2) == 0 ? -e.y : e.y, (k & 4) == 0 ? -e.z : e.z)));
				}
				return world;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new(1f, 1f, 1f);
		internal override Bounds LocalBounds => new(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBounds => new(center, new Vector3(radius, radius, radius) * 2f);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 size = new Vector3(radius, radius, radius) * 2f;
				size[direction] = System.Math.Max(height, 2f * radius);
				return new Bounds(center, size);
			}
		}
	}

	/// <summary>A capsule along the local Y axis.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override Bounds LocalBounds => new(center, new Vector3(2f * radius, System.Math.Max(height, 2f * radius), 2f * radius));
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;
	}

	/// <summary>Only the local bounds of the mesh's vertices.</summary>
	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class Rigidbody : Component
	{
		Vector3? _position;
		Quaternion? _rotation;

		/// <summary>The body's pose; it is the transform's until set.</summary>
		public Vector3 position
		{
			get => _position ?? transform.position;
			set => _position = value;
		}

		public Quaternion rotation
		{
			get => _rotation ?? transform.rotation;
			set => _rotation = value;
		}
	}
}
