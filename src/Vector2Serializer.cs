/*
 * Protobuf-style encoding of a Vector2 as a length-prefixed message with float fields 1 (x) and 2
 * (y). Serializing reserves 4 bytes, writes both fields, then seeks back to write the total size.
 * Deserializing reads that size to bound the field loop and skips any unknown fields.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;

namespace LoG
{
	public static class Vector2Serializer
	{
		public static async UniTask<Vector2> DeserializeStructAsync(this Vector2 instance, Stream stream)
		{
			long startPos = stream.Position;
			long limit = await stream.ReadUIntAsync() + startPos;
			return await DeserializeAsync(instance, stream, limit);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static async UniTask<Vector2> DeserializeAsync(this Vector2 instance, Stream stream, long limit)
		{
			while (true)
			{
				// Stopping exactly at the limit ends the message; having passed it means a field
				// ran over the declared size.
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
					case 13:
						instance.x = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 21:
						instance.y = await ProtocolParser.ReadSingleAsync(stream);
						continue;
				}
				// For an unknown key, the first byte may begin a multi-byte varint, so it is
				// handed to ReadKeyAsync to finish parsing before the field is skipped.
				Key key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
				if (key.Field == 0u)
				{
					throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				}
				await ProtocolParser.SkipKeyAsync(stream, key);
			}
			return instance;
		}

		public static async UniTask SerializeAsync(this Vector2 instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(13);
			await ProtocolParser.WriteSingleAsync(stream, instance.x);
			await stream.WriteByteAsync(21);
			await ProtocolParser.WriteSingleAsync(stream, instance.y);

			long endPos = stream.Position;
			stream.Position = startPos;
			// The size includes the 4-byte prefix: 2 key bytes plus 2 four-byte floats make 10, so
			// 14 is written.
			uint size = (uint)(endPos - startPos);
			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
