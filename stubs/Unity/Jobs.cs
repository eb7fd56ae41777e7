// Stand-in for Unity's Unity.Collections.NativeArray and Unity.Jobs.JobHandle (not the real engine): the
// members src/ calls. Memory is a managed array; jobs run when scheduled, so a handle has nothing to wait for.
using System;

namespace Unity.Collections
{
	public enum Allocator { Temp, TempJob, Persistent }

	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] _items;

		public NativeArray(int length, Allocator allocator) => _items = new T[length];

		public int Length => _items.Length;

		public T this[int index]
		{
			get => _items[index];
			set => _items[index] = value;
		}

		public void Dispose() => _items = null;
	}
}

namespace Unity.Jobs
{
	public struct JobHandle
	{
		/// <summary>The work is already done when the handle is made.</summary>
		public void Complete() { }
	}
}
