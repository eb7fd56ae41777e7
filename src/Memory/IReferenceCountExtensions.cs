/*
 * Reference counting in two forms: IReferenceCount<T> objects keep their own RefCount, while any
 * other class is counted through ReferenceCountStore<T>.
 */
namespace LoG.Memory
{
	public static class IReferenceCountExtensions
	{
		private static Log _defaultLog { get { return Log.Default; } }

		public static int AddRef<T>(this IReferenceCount<T> obj, Log log = null) where T : class
		{
			log = log ?? _defaultLog;

			return ++obj.RefCount;
		}

		public static bool Release<T>(this IReferenceCount<T> obj, Log log = null) where T : class
		{
			log = log ?? _defaultLog;

			// True only on reaching zero: a count of 1 becomes 0 and returns true, and 2 becomes 1
			// and returns false.
			if (--obj.RefCount == 0)
			{
				return true;
			}
			
			return false;
		}

		public static void AddRef<T>(this T obj) where T : class
		{
			ReferenceCountStore<T>.AddRef(obj);
		}

		public static bool Release<T>(this T obj) where T : class
		{
			return ReferenceCountStore<T>.Release(obj);
		}
	}
}
