/*
 * Writes and reads a Rect as a length-prefixed protobuf message through SilentOrbit's
 * ProtocolParser. SerializeAsync skips 4 bytes, writes x, y, width and height as float fields 1 to
 * 4, then seeks back to fill in the size. DeserializeStructAsync reads that size, and
 * DeserializeAsync parses fields until the stream reaches the end of the message. Both read or set
 * Position, so the stream must be seekable.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;

namespace LoG
{
	public static class RectSerializer
	{
		public static async UniTask<Rect> DeserializeStructAsync(this Rect instance, Stream stream)
		{
			long startPos = stream.Position;
			// The size counts from the prefix's own start, so limit is the absolute position where
			// the message ends.
			long limit = await stream.ReadUIntAsync() + startPos;
			return await DeserializeAsync(instance, stream, limit);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static async UniTask<Rect> DeserializeAsync(this Rect instance, Stream stream, long limit)
		{
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
					{
						break;
					}
					throw new ProtocolBufferException("Read past max limit");
				}

				int keyByte = await stream.ReadByteAsync();
				if (keyByte == -1)
				{
					throw new EndOfStreamException();
				}

				switch (keyByte)
				{
					// Each key byte is the field number times 8 plus wire type 5 (32-bit); for
					// example, 13 is field 1.
					case 13:
						instance.x = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 21:
						instance.y = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 29:
						instance.width = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 37:
						instance.height = await ProtocolParser.ReadSingleAsync(stream);
						continue;
				}
				Key key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
				if (key.Field == 0u)
				{
					throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				}
				await ProtocolParser.SkipKeyAsync(stream, key);
			}
			return instance;
		}

		public static async UniTask SerializeAsync(this Rect instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(13);
			await ProtocolParser.WriteSingleAsync(stream, instance.x);
			await stream.WriteByteAsync(21);
			await ProtocolParser.WriteSingleAsync(stream, instance.y);
			await stream.WriteByteAsync(29);
			await ProtocolParser.WriteSingleAsync(stream, instance.width);
			await stream.WriteByteAsync(37);
			await ProtocolParser.WriteSingleAsync(stream, instance.height);

			long endPos = stream.Position;
			stream.Position = startPos;
			uint size = (uint)(endPos - startPos);
			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
