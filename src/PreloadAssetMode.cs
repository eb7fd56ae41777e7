/*
 * Picks where an asset preloads. ClientAndServer is the zero default value.
 */
namespace LoG
{
	public enum PreloadAssetMode
	{
		ClientAndServer,
		ClientOnly,
		ServerOnly
	}
}
