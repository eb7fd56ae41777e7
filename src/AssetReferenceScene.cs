using UnityEngine.AddressableAssets;

namespace LoG
{
	/// <summary>
	/// A reference to an addressable scene.
	/// </summary>
	public class AssetReferenceScene : AssetReference
	{
		public AssetReferenceScene(string guid) : base(guid)
		{
		}
	}
}
