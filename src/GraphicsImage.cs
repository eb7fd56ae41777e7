/*
 * Wraps an 8-bit pixel buffer in unmanaged memory and moves it between encoded images and
 * StbSharp: loads pass a Stream to the decoder through read, skip and eof callbacks, and saves
 * hand the writer a delegate that copies each encoded chunk into the target Stream. File and
 * byte-array overloads only open a stream and forward to the stream versions. Resize replaces the
 * buffer and the size fields together, and Dispose or the finalizer releases it through Free.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using StbSharp;

namespace LoG
{
    /// <summary>
    /// Owns the pixel pointer in Data until Dispose sets it to null, so repeated Dispose calls free
    /// it only once.
    /// </summary>
    public class GraphicsImage : IDisposable
    {
        /// <summary>
        /// Adapts a .NET Stream to the decoder's pull interface; the decoder calls these delegates
        /// instead of reading a file itself.
        /// </summary>
        private class StreamReadCallbacks : StbImage.stbi_io_callbacks
        {
            private readonly Stream _stream;

            /// <summary>
            /// Reused for reads of up to 128 bytes so small header reads allocate nothing; larger
            /// requests get a fresh array.
            /// </summary>
            private readonly byte[] _readBuffer = new byte[128];

            public unsafe StreamReadCallbacks(Stream stream)
            {
                _stream = stream;
                read = ReadCallback;
                skip = SkipCallback;
                eof = EofCallback;
            }

            /// <summary>
            /// Copies only the bytes the stream actually returned and reports that count, so a
            /// short read near the end is passed on as is.
            /// </summary>
            private unsafe int ReadCallback(void* userData, sbyte* data, int size)
            {
                byte[] buffer = size <= _readBuffer.Length ? _readBuffer : new byte[size];
                int bytesRead = _stream.Read(buffer, 0, size);
                Marshal.Copy(buffer, 0, (IntPtr)data, bytesRead);
                return bytesRead;
            }

            private unsafe int SkipCallback(void* userData, int offset)
            {
                // Moves relative to the current position and returns the new absolute position,
                // cut to int without an overflow check.
                return unchecked((int)_stream.Seek(offset, SeekOrigin.Current));
            }

            /// <summary>
            /// Returns 1 only when Position equals Length, which needs a stream that can report
            /// both.
            /// </summary>
            private unsafe int EofCallback(void* userData)
            {
                if (_stream.Position != _stream.Length)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// Each value is cast to int and passed as the resize filter, so their order sets the
        /// numbers 0 to 5 that are sent.
        /// </summary>
        public enum ResizeFilter
        {
            Default,
            Box,
            Triangle,
            CubicBSpline,
            CatmullRom,
            Mitchell
        }
        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Bytes per row with no padding, e.g. a 100-pixel RGB row takes 300 bytes.
        /// </summary>
        public int Stride => Width * ChannelCount;

        public int ChannelCount { get; private set; }

        public bool IsSRGB { get; private set; }

        public unsafe void* Data { get; private set; }

        private unsafe GraphicsImage(int width, int height, int channelCount, void* data, bool isSRGB)
        {
            Width = width;
            Height = height;
            ChannelCount = channelCount;
            IsSRGB = isSRGB;
            Data = data;
        }

        /// <summary>
        /// Lets the buffer be freed even if Dispose is never called.
        /// </summary>
        ~GraphicsImage()
        {
            Dispose();
        }

        public unsafe void Dispose()
        {
            if (Data != null)
            {
                Free(Data);
                Data = null;
            }
        }

        public static bool LoadInfoFromFile(string filePath, out int width, out int height, out int channelCount)
        {
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return LoadInfoFromStream(stream, out width, out height, out channelCount);
            }
        }

        public static bool LoadInfoFromMemory(byte[] memory, out int width, out int height, out int channelCount)
        {
            using (MemoryStream stream = new MemoryStream(memory))
            {
                return LoadInfoFromStream(stream, out width, out height, out channelCount);
            }
        }

        /// <summary>
        /// Reads only the header, so size and channels are known without decoding pixels; the out
        /// values are set even when it fails.
        /// </summary>
        public unsafe static bool LoadInfoFromStream(Stream stream, out int width, out int height, out int channelCount)
        {
            StreamReadCallbacks callbacks = new StreamReadCallbacks(stream);
            int outWidth = 0;
            int outHeight = 0;
            int channelsInFile = 0;
            int result = StbImage.stbi_info_from_callbacks(callbacks, null, &outWidth, &outHeight, &channelsInFile);
            width = outWidth;
            height = outHeight;
            channelCount = channelsInFile;
            // Any result other than 1 is a failure: the decoder's last error is logged and false
            // is returned.
            if (result != 1)
            {
                Debug.LogWarning(StbImage.LastError);
            }
            return result == 1;
        }

        public static GraphicsImage LoadFromFile(string path, bool isSRGB)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return LoadFromStream(stream, isSRGB);
            }
        }

        public static GraphicsImage LoadFromMemory(byte[] memory, bool isSRGB)
        {
            using (MemoryStream stream = new MemoryStream(memory))
            {
                return LoadFromStream(stream, isSRGB);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when decoding fails, after logging the decoder's error.
        /// </summary>
        public unsafe static GraphicsImage LoadFromStream(Stream stream, bool isSRGB)
        {
            StreamReadCallbacks callbacks = new StreamReadCallbacks(stream);
            int outWidth = 0;
            int outHeight = 0;
            int channelsInFile = 0;
            // A requested channel count of 0 keeps the file's own channels, which become
            // ChannelCount.
            void* ptr = StbImage.stbi_load_from_callbacks(callbacks, null, &outWidth, &outHeight, &channelsInFile, 0);
            if (ptr != null)
            {
                return new GraphicsImage(outWidth, outHeight, channelsInFile, ptr, isSRGB);
            }
            Debug.LogWarning(StbImage.LastError);
            return null;
        }

        public unsafe void Resize(int width, int height, int channelCount, ResizeFilter filter = ResizeFilter.Default)
        {
            // Target row size; e.g. 64x32 with 4 channels gives 256 bytes per row and a 8192-byte
            // buffer.
            int size = width * channelCount;
            byte* inputPointer = (byte*)Data;
            byte* newData = (byte*)Malloc(size * height);
            // Reads the old image with its own width, height and stride, passes -1 for the alpha
            // channel and picks the colour space from IsSRGB.
            int result = StbImageResize.stbir_resize_uint8_generic(inputPointer, Width, Height, Stride, newData, width, height, size, channelCount, -1, 0, 1, (int)filter, IsSRGB ? 1 : 0, null);
            // A failed resize frees the new buffer and leaves the image as it was.
            if (result != 1)
            {
                Free(newData);
                throw new Exception(StbImage.LastError);
            }
            // The fields change only after a successful resize, and the old buffer is freed last,
            // once Data already points to the new one.
            Width = width;
            Height = height;
            ChannelCount = channelCount;
            Data = newData;
            Free(inputPointer);
        }

        public void SaveToFile(string path, GraphicsImageFormat format, int quality = 100)
        {
            using (FileStream stream = File.Create(path))
            {
                SaveToStream(stream, format, quality);
            }
        }

        /// <summary>
        /// quality is used only for JPG; the other formats ignore it.
        /// </summary>
        public unsafe void SaveToStream(Stream stream, GraphicsImageFormat format, int quality = 100)
        {
            // The writer may call this several times; each call appends its chunk to the stream,
            // and returning 1 reports success.
            StbImageWrite.WriteCallback func = delegate (void* context, void* data, int size)
            {
                using (UnmanagedMemoryStream source = new UnmanagedMemoryStream((byte*)data, size))
                {
                    source.CopyTo(stream);
                }
                return 1;
            };
            int result = 0;
            switch (format)
            {
                case GraphicsImageFormat.BMP:
                    result = StbImageWrite.stbi_write_bmp_to_func(func, null, Width, Height, ChannelCount, Data);
                    break;
                case GraphicsImageFormat.TGA:
                    result = StbImageWrite.stbi_write_tga_to_func(func, null, Width, Height, ChannelCount, Data);
                    break;
                case GraphicsImageFormat.PNG:
                    // Only PNG takes an explicit row stride, here the tightly packed Stride.
                    result = StbImageWrite.stbi_write_png_to_func(func, null, Width, Height, ChannelCount, Data, Stride);
                    break;
                case GraphicsImageFormat.JPG:
                    result = StbImageWrite.stbi_write_jpg_to_func(func, null, Width, Height, ChannelCount, Data, quality);
                    break;
                default:
                    throw new ArgumentException("Invalid format: " + format.ToString());
            }
            // A write result other than 1 throws with the library's last error; bytes already sent
            // may remain in the stream.
            if (result != 1)
            {
                throw new Exception(StbImage.LastError);
            }
        }

        /// <summary>
        /// Pairs with Free through the HGlobal allocator; Resize allocates its new buffers here.
        /// </summary>
        private unsafe void* Malloc(int size)
        {
            return Marshal.AllocHGlobal(size).ToPointer();
        }

        private unsafe void Free(void* ptr)
        {
            Marshal.FreeHGlobal((IntPtr)ptr);
        }

        /// <summary>
        /// Does the same copy as the delegate in SaveToStream, with the target stream passed as a
        /// parameter.
        /// </summary>
        public unsafe int StreamWriteCallback(Stream stream, void* context, void* data, int size)
        {
            using (UnmanagedMemoryStream source = new UnmanagedMemoryStream((byte*)data, size))
            {
                source.CopyTo(stream);
            }
            return 1;
        }
    }
}
