/*
 * Reads and writes a Vector3 as a size-prefixed protobuf message holding x, y and z as 32-bit
 * float fields 1, 2 and 3. Writing leaves a 4-byte gap for the size and fills it in after the
 * fields. Reading turns the size into an end position and loops until the stream reaches it. Both
 * seek, so the stream must support Position.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;

namespace LoG
{
	public static class Vector3Serializer
	{
		/// <summary>
		/// The Vector3 passed in is a copy; components missing from the stream keep its values in
		/// the returned result.
		/// </summary>
		public static async UniTask<Vector3> DeserializeStructAsync(this Vector3 instance, Stream stream)
		{
			long startPos = stream.Position;
			long limit = await stream.ReadUIntAsync() + startPos;
			return await DeserializeAsync(instance, stream, limit);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static async UniTask<Vector3> DeserializeAsync(this Vector3 instance, Stream stream, long limit)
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

				// Known keys are matched on their single byte: 13, 21 and 29 are fields 1 to 3
				// with wire type 5.
				switch (keyByte)
				{
					case 13:
						instance.x = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 21:
						instance.y = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 29:
						instance.z = await ProtocolParser.ReadSingleAsync(stream);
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

		public static async UniTask SerializeAsync(this Vector3 instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(13);
			await ProtocolParser.WriteSingleAsync(stream, instance.x);
			await stream.WriteByteAsync(21);
			await ProtocolParser.WriteSingleAsync(stream, instance.y);
			await stream.WriteByteAsync(29);
			await ProtocolParser.WriteSingleAsync(stream, instance.z);

			long endPos = stream.Position;
			stream.Position = startPos;
			// For x, y and z the size is 3 key bytes plus 12 float bytes plus the 4-byte prefix,
			// which is 19.
			uint size = (uint)(endPos - startPos);
			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
