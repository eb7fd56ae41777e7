/*
 * Turns a packed hex integer into a Color32.
 */
using UnityEngine;

namespace LoG
{
	public static class ColorUtils
	{
		public static Color32 ColorFromHex(uint hex)
		{
			// A value up to 0xFFFFFF is read as RGB: it is shifted up one byte and given full
			// alpha, so 0x336699 becomes 0x336699FF. Larger values are read as RRGGBBAA.
			if (hex <= 0xFFFFFF)
			{
				hex = (hex << 8) | 0xFF;
			}

			byte alpha = (byte)(hex >> 0 & 0xFF);
			byte blue = (byte)(hex >> 8 & 0xFF);
			byte green = (byte)(hex >> 16 & 0xFF);
			byte red = (byte)(hex >> 24 & 0xFF);
			return new Color32(red, green, blue, alpha);
		}
	}
}
