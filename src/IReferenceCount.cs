namespace LoG
{
	/// <summary>Interface for assets (or assetlike object) to enable reference counting.</summary>
	/// <typeparam name="T">Own typename.</typeparam>
	public interface IReferenceCount<T> where T : class
	{
		/// <summary>
		/// Settable from outside, so the implementer does not guard the count.
		/// </summary>
		public int RefCount { get; set; }
	}
}
