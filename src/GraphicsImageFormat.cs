/*
 * Lists the image formats BMP, TGA, PNG and JPG, numbered 0 to 3 in declaration order.
 */
namespace LoG
{
	public enum GraphicsImageFormat
	{
		BMP,
		TGA,
		PNG,
		JPG,
	}
}
