// Stand-in for Unity's UnityEngine.Transform (not the real engine): a parent chain of local
// position, rotation and scale, composed into the world pose on demand.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform _parent;

		internal List<Transform> Children { get; private set; } = new List<Transform>();

		public Vector3 localPosition { get; set; } = Vector3.zero;

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get => _parent;
			set => SetParent(value);
		}

		public Transform root => _parent == null ? this : _parent.root;

		public int childCount => Children.Count;

		public Transform GetChild(int index) => Children[index];

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
		}

		public Vector3 lossyScale => _parent == null ? localScale : Scale(_parent.lossyScale, localScale);

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			_parent?.Children.Remove(this);
			_parent = newParent;
			newParent?.Children.Add(this);
			// Only position and rotation are restored, so localScale keeps its old value and the
			// world scale follows the new parent's; Unity's SetParent with worldPositionStays also
			// adjusts localScale to keep the world scale.
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Scale(localScale, point);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = _parent == null ? point : _parent.InverseTransformPoint(point);
			Vector3 local = Inverse(localRotation) * (p - localPosition);
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers);

		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		internal void Detach()
		{
			_parent = null;
			Children = new List<Transform>();
		}

		private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	}
}
