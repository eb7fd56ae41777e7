/*
 * Checks GraphicsImage loading, resizing and saving by building PNGs in memory with
 * StbImageWriteSharp, loading them, and comparing raw pixel bytes read through Data and Stride.
 * The tests cover a file round trip with a box resize, non-image input with its console warnings,
 * channel counts across every save format, row stride after a resize, and a repeated Dispose.
 */
using System;
using System.IO;
using StbImageWriteSharp;
using Xunit;

namespace LoG.Tests
{
	public unsafe class ImageTests
	{
		/// <summary>
		/// A PNG of width x height whose pixels come from pixel(x, y, channel).
		/// </summary>
		private static byte[] Png(int width, int height, int channels, Func<int, int, int, byte> pixel)
		{
			// Data is row-major with interleaved channels: byte i is channel i % channels of pixel
			// i / channels, at x = pixel % width and y = pixel / width; with width 8 and 4
			// channels, i = 37 is pixel 9, x 1, y 1, channel 1.
			var data = new byte[width * height * channels];
			for (int i = 0; i < data.Length; i++)
				data[i] = pixel(i / channels % width, i / channels / width, i % channels);
			var stream = new MemoryStream();
			new ImageWriter().WritePng(data, width, height, (ColorComponents)channels, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Copies Stride * Height bytes starting at the Data pointer, so any padding at the end of
		/// a row is compared too.
		/// </summary>
		private static byte[] Pixels(GraphicsImage image) => new ReadOnlySpan<byte>(image.Data, image.Stride * image.Height).ToArray();

		[Fact]
		public void LoadResizeSaveRoundTrip()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			// Left half red, right half blue, opaque.
			File.WriteAllBytes(path, Png(8, 4, 4, (x, y, c) => (byte)(c == 3 || c == 0 && x < 4 || c == 2 && x >= 4 ? 255 : 0)));
			using (GraphicsImage image = GraphicsImage.LoadFromFile(path, true))
			{
				// Shrinking 8x4 to 3x2 makes the middle output column straddle the red/blue edge,
				// which the check below reads.
				image.Resize(3, 2, 4, GraphicsImage.ResizeFilter.Box);
				image.SaveToFile(path, GraphicsImageFormat.PNG);
				using (GraphicsImage saved = GraphicsImage.LoadFromFile(path, true))
				{
					Assert.Equal((3, 2, 4), (saved.Width, saved.Height, saved.ChannelCount));
					// The reloaded pixels match the in-memory ones, so the PNG save loses nothing
					// here.
					Assert.Equal(Pixels(image), Pixels(saved));
					// The middle pixel blends the two halves in linear light: 50% is 188 in sRGB.
					Assert.Equal(new byte[] { 255, 0, 0, 255, 188, 0, 188, 255, 0, 0, 255, 255 }, Pixels(saved)[..12]);
				}
			}
			File.Delete(path);
		}

		[Fact]
		public void NoImageOrUnknownFormatFails()
		{
			byte[] text = System.Text.Encoding.ASCII.GetBytes("this is plain text, not an image");
			// Console output is redirected so the warnings printed by the two failed loads can be
			// counted; the finally block restores the old writer even if a check throws.
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				Assert.Null(GraphicsImage.LoadFromMemory(text, false));
				Assert.False(GraphicsImage.LoadInfoFromMemory(text, out int width, out int height, out int channels));
				Assert.Equal((0, 0, 0), (width, height, channels));
			}
			finally
			{
				Console.SetOut(console);
			}
			// Splitting on the warning text gives one more piece than there are matches, so
			// subtracting 1 counts the warnings: one for each failed call.
			Assert.Equal(2, log.ToString().Split("Warning: " + StbSharp.StbImage.LastError).Length - 1);
			Assert.NotEmpty(StbSharp.StbImage.LastError);

			// A format made by casting 7 is expected to be rejected by the save with
			// ArgumentException.
			using (GraphicsImage image = GraphicsImage.LoadFromMemory(Png(2, 2, 3, (x, y, c) => 9), false))
				Assert.Throws<ArgumentException>(() => image.SaveToStream(new MemoryStream(), (GraphicsImageFormat)7));
		}

		[Fact]
		public void ChannelCountsKeptOnResizeAndSave()
		{
			foreach (int channels in new[] { 1, 3, 4 })
			{
				using (GraphicsImage image = GraphicsImage.LoadFromMemory(Png(6, 5, channels, (x, y, c) => (byte)(x * 40 + c)), false))
				{
					// Only the header is read here, so the pixel values do not matter and an
					// all-zero image is used.
					Assert.True(GraphicsImage.LoadInfoFromMemory(Png(6, 5, channels, (x, y, c) => 0), out _, out _, out int info));
					Assert.Equal((channels, channels), (info, image.ChannelCount));
					image.Resize(9, 2, channels);
					Assert.Equal((9, 2, channels), (image.Width, image.Height, image.ChannelCount));
					// Every declared format is checked, so each one must satisfy the channel rule
					// below.
					foreach (GraphicsImageFormat format in Enum.GetValues<GraphicsImageFormat>())
					{
						var stream = new MemoryStream();
						image.SaveToStream(stream, format);
						stream.Position = 0;
						Assert.True(GraphicsImage.LoadInfoFromStream(stream, out int width, out int height, out int saved));
						// PNG and TGA keep every count; BMP writes grey as RGB, JPG writes only RGB.
						bool rgb = format == GraphicsImageFormat.JPG || format == GraphicsImageFormat.BMP && channels == 1;
						Assert.Equal((9, 2, rgb ? 3 : channels), (width, height, saved));
					}
				}
			}
		}

		[Fact]
		public void RowsLieStrideApart()
		{
			// Five wide with three channels: rows are 15 bytes, each row a flat colour of its own.
			using (GraphicsImage image = GraphicsImage.LoadFromMemory(Png(5, 3, 3, (x, y, c) => (byte)(y * 100 + c)), false))
			{
				// Stride is width times channels with no padding: 5 * 3 = 15, and after the resize
				// to 7 wide it is 7 * 3 = 21.
				Assert.Equal(15, image.Stride);
				// Only the width changes, so each row keeps its colour.
				image.Resize(7, 3, 3, GraphicsImage.ResizeFilter.Triangle);
				Assert.Equal(21, image.Stride);
				byte[] pixels = Pixels(image);
				for (int i = 0; i < pixels.Length; i++)
					Assert.Equal(i / 21 * 100 + i % 3, pixels[i]);
			}
		}

		[Fact]
		public void DisposeTwice()
		{
			GraphicsImage image = GraphicsImage.LoadFromMemory(Png(2, 2, 4, (x, y, c) => 1), false);
			image.Dispose();
			image.Dispose();
			// After Dispose, Data is null, and the second Dispose must not throw.
			Assert.True(image.Data == null);
		}
	}
}
