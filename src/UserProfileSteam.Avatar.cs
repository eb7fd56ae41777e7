using System;
using Steamworks;
using UnityEngine;

namespace LoG
{
	public partial class UserProfileSteam
	{
		/// <summary>
		/// Copies the Steam image into a new texture of its size; an image Steam does not have
		/// (yet) leaves the texture as it was.
		/// </summary>
		private void LoadAvatarTexture(int imageId, ref Texture2D texture)
		{
			if (!SteamUtils.GetImageSize(imageId, out uint width, out uint height))
			{
				return;
			}

			byte[] rgba = new byte[width * height * 4];
			if (!SteamUtils.GetImageRGBA(imageId, rgba, rgba.Length))
			{
				return;
			}

			// Steam's rows run top to bottom, a Unity texture's bottom to top.
			int rowSize = (int)width * 4;
			byte[] rows = new byte[rgba.Length];
			for (int y = 0; y < height; y++)
			{
				Buffer.BlockCopy(rgba, y * rowSize, rows, ((int)height - 1 - y) * rowSize, rowSize);
			}

			DestroyTexture(ref texture);
			texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
			texture.LoadRawTextureData(rows);
			texture.Apply();
		}
	}
}
