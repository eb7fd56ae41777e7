// Stand-in for StbSharp (not the real package): the image reading, resizing and writing calls
// src/GraphicsImage.cs makes. Decoding hands on to StbImageSharp, encoding to StbImageWriteSharp;
// resizing is done here.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace StbSharp
{
	public static unsafe class StbImage
	{
		public delegate int ReadFunc(void* user, sbyte* data, int size);

		public delegate int SkipFunc(void* user, int n);

		public delegate int EofFunc(void* user);

		/// <summary>
		/// The source of an image: read fills data with up to size bytes and returns the count,
		/// 0 at the end.
		/// </summary>
		public class stbi_io_callbacks
		{
			public ReadFunc read;

			public SkipFunc skip;

			public EofFunc eof;
		}

		/// <summary>
		/// Why the last failed call failed.
		/// </summary>
		public static string LastError { get; internal set; }

		/// <summary>
		/// Returns 1 and the size and channel count of the image, or 0 when it is no image.
		/// </summary>
		public static int stbi_info_from_callbacks(stbi_io_callbacks c, void* user, int* x, int* y, int* comp)
		{
			try
			{
				StbImageSharp.ImageInfo? info = StbImageSharp.ImageInfo.FromStream(ReadAll(c, user));
				if (info == null)
				{
					LastError = "unknown image type";
					return 0;
				}
				*x = info.Value.Width;
				*y = info.Value.Height;
				*comp = (int)info.Value.ColorComponents;
				return 1;
			}
			catch (Exception e)
			{
				LastError = e.Message;
				return 0;
			}
		}

		/// <summary>
		/// Returns the pixels, 8 bits a channel, in memory from Marshal.AllocHGlobal, or null when
		/// it is no image. req_comp 0 keeps the file's channels; comp gets the file's count.
		/// </summary>
		public static byte* stbi_load_from_callbacks(stbi_io_callbacks c, void* user, int* x, int* y, int* comp, int req_comp)
		{
			try
			{
				var image = StbImageSharp.ImageResult.FromStream(ReadAll(c, user), (StbImageSharp.ColorComponents)req_comp);
				*x = image.Width;
				*y = image.Height;
				*comp = (int)image.SourceComp;
				byte* data = (byte*)Marshal.AllocHGlobal(image.Data.Length);
				Marshal.Copy(image.Data, 0, (IntPtr)data, image.Data.Length);
				return data;
			}
			catch (Exception e)
			{
				LastError = e.Message;
				return null;
			}
		}

		private static MemoryStream ReadAll(stbi_io_callbacks c, void* user)
		{
			var stream = new MemoryStream();
			var buffer = new byte[4096];
			fixed (byte* p = buffer)
			{
				int count;
				while ((count = c.read(user, (sbyte*)p, buffer.Length)) > 0)
					stream.Write(buffer, 0, count);
			}
			stream.Position = 0;
			return stream;
		}
	}

	public static unsafe class StbImageResize
	{
		private const int FilterBox = 1, FilterTriangle = 2, FilterCubicBSpline = 3, FilterCatmullRom = 4, FilterMitchell = 5;

		/// <summary>
		/// Resamples one 8-bit image into another, width then height. filter: 0 default (Mitchell
		/// when shrinking, Catmull-Rom otherwise), 1 box, 2 triangle, 3 cubic B-spline,
		/// 4 Catmull-Rom, 5 Mitchell. colorspace 1 blends in linear light, the alpha channel
		/// (-1 for none) always linear. Edges are clamped (edge mode 1); flags must be 0.
		/// Returns 1, or 0 with LastError set.
		/// </summary>
		public static int stbir_resize_uint8_generic(byte* input, int inputW, int inputH, int inputStride, byte* output, int outputW, int outputH, int outputStride,
			int channels, int alphaChannel, int flags, int edge, int filter, int colorspace, void* allocContext)
		{
			if (inputW <= 0 || inputH <= 0 || outputW <= 0 || outputH <= 0 || channels <= 0 || flags != 0 || edge != 1 || filter < 0 || filter > FilterMitchell)
			{
				StbImage.LastError = "unsupported resize arguments";
				return 0;
			}
			bool srgb = colorspace == 1;
			var pixels = new float[inputW * inputH * channels];
			for (int y = 0; y < inputH; y++)
				for (int i = 0; i < inputW * channels; i++)
				{
					float v = input[y * inputStride + i] / 255f;
					pixels[y * inputW * channels + i] = srgb && i % channels != alphaChannel
						? (v <= 0.04045f ? v / 12.92f : MathF.Pow((v + 0.055f) / 1.055f, 2.4f)) : v;
				}

			var across = Weights(inputW, outputW, filter);
			var rows = new float[outputW * inputH * channels];
			for (int y = 0; y < inputH; y++)
				for (int x = 0; x < outputW; x++)
					for (int c = 0; c < channels; c++)
					{
						float sum = 0;
						for (int k = 0; k < across[x].weights.Length; k++)
							sum += across[x].weights[k] * pixels[(y * inputW + Math.Clamp(across[x].first + k, 0, inputW - 1)) * channels + c];
						rows[(y * outputW + x) * channels + c] = sum;
					}

			var down = Weights(inputH, outputH, filter);
			for (int y = 0; y < outputH; y++)
				for (int x = 0; x < outputW; x++)
					for (int c = 0; c < channels; c++)
					{
						float v = 0;
						for (int k = 0; k < down[y].weights.Length; k++)
							v += down[y].weights[k] * rows[(Math.Clamp(down[y].first + k, 0, inputH - 1) * outputW + x) * channels + c];
						v = Math.Clamp(v, 0f, 1f);
						if (srgb && c != alphaChannel)
							v = v <= 0.0031308f ? v * 12.92f : 1.055f * MathF.Pow(v, 1 / 2.4f) - 0.055f;
						output[y * outputStride + x * channels + c] = (byte)Math.Clamp(MathF.Round(v * 255f), 0f, 255f);
					}
			return 1;
		}

		/// <summary>
		/// For each output pixel along one axis, the first input pixel it reads and the weights
		/// from there, summing to 1. Shrinking widens the filter by the ratio.
		/// </summary>
		private static (int first, float[] weights)[] Weights(int inputSize, int outputSize, int filter)
		{
			float scale = (float)outputSize / inputSize;
			if (filter == 0)
				filter = scale < 1 ? FilterMitchell : FilterCatmullRom;
			float stretch = Math.Min(scale, 1f);
			float radius = (filter == FilterBox ? 0.5f : filter == FilterTriangle ? 1f : 2f) / stretch;
			var table = new (int, float[])[outputSize];
			for (int o = 0; o < outputSize; o++)
			{
				float center = (o + 0.5f) / scale - 0.5f;
				int first = (int)MathF.Ceiling(center - radius);
				var weights = new float[(int)MathF.Floor(center + radius) - first + 1];
				float total = 0;
				for (int k = 0; k < weights.Length; k++)
					total += weights[k] = Kernel(filter, MathF.Abs(first + k - center) * stretch);
				for (int k = 0; k < weights.Length; k++)
					weights[k] /= total;
				table[o] = (first, weights);
			}
			return table;
		}

		private static float Kernel(int filter, float x)
		{
			switch (filter)
			{
				case FilterBox:
					return x <= 0.5f ? 1 : 0;
				case FilterTriangle:
					return Math.Max(0, 1 - x);
				case FilterCubicBSpline:
					return x < 1 ? (4 - 6 * x * x + 3 * x * x * x) / 6 : x < 2 ? (2 - x) * (2 - x) * (2 - x) / 6 : 0;
				case FilterCatmullRom:
					return x < 1 ? 1 - 2.5f * x * x + 1.5f * x * x * x : x < 2 ? 2 - 4 * x + 2.5f * x * x - 0.5f * x * x * x : 0;
				default:
					return x < 1 ? (16 - 36 * x * x + 21 * x * x * x) / 18 : x < 2 ? (32 - 60 * x + 36 * x * x - 7 * x * x * x) / 18 : 0;
			}
		}
	}

	public static unsafe class StbImageWrite
	{
		/// <summary>
		/// Takes the next chunk of the encoded file.
		/// </summary>
		public delegate int WriteCallback(void* context, void* data, int size);

		public static int stbi_write_bmp_to_func(WriteCallback func, void* context, int x, int y, int comp, void* data) =>
			Write(func, context, stream => new StbImageWriteSharp.ImageWriter().WriteBmp(data, x, y, (StbImageWriteSharp.ColorComponents)comp, stream));

		public static int stbi_write_tga_to_func(WriteCallback func, void* context, int x, int y, int comp, void* data) =>
			Write(func, context, stream => new StbImageWriteSharp.ImageWriter().WriteTga(data, x, y, (StbImageWriteSharp.ColorComponents)comp, stream));

		/// <summary>
		/// Rows of the source are strideBytes apart.
		/// </summary>
		public static int stbi_write_png_to_func(WriteCallback func, void* context, int x, int y, int comp, void* data, int strideBytes)
		{
			var packed = new byte[x * comp * y];
			for (int row = 0; row < y; row++)
				Marshal.Copy((IntPtr)((byte*)data + row * strideBytes), packed, row * x * comp, x * comp);
			return Write(func, context, stream => new StbImageWriteSharp.ImageWriter().WritePng(packed, x, y, (StbImageWriteSharp.ColorComponents)comp, stream));
		}

		/// <summary>
		/// quality runs from 1 to 100.
		/// </summary>
		public static int stbi_write_jpg_to_func(WriteCallback func, void* context, int x, int y, int comp, void* data, int quality) =>
			Write(func, context, stream => new StbImageWriteSharp.ImageWriter().WriteJpg(data, x, y, (StbImageWriteSharp.ColorComponents)comp, stream, quality));

		/// <summary>
		/// Encodes into memory, then hands the whole file to func in one chunk. Returns 1, or 0 with
		/// LastError set.
		/// </summary>
		private static int Write(WriteCallback func, void* context, Action<Stream> encode)
		{
			var stream = new MemoryStream();
			try
			{
				encode(stream);
			}
			catch (Exception e)
			{
				StbImage.LastError = e.Message;
				return 0;
			}
			fixed (byte* p = stream.GetBuffer())
				func(context, p, (int)stream.Length);
			return 1;
		}
	}
}
