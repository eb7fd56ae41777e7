/*
 * Serializes a Vector4 into a length-prefixed protobuf message whose fields 1 to 4 hold x, y, z
 * and w as fixed 32-bit floats. SerializeAsync reserves the prefix, writes the fields in order,
 * seeks back to store the size, then leaves the stream at the end of the message.
 * DeserializeStructAsync reads the size, and DeserializeAsync consumes fields up to that end,
 * skipping any it does not know.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;

namespace LoG
{
	public static class Vector4Serializer
	{
		public static async UniTask<Vector4> DeserializeStructAsync(this Vector4 instance, Stream stream)
		{
			long startPos = stream.Position;
			// Adding the start offset turns the size into an absolute end, since the written size
			// was measured from the prefix's start.
			long limit = await stream.ReadUIntAsync() + startPos;
			return await DeserializeAsync(instance, stream, limit);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static async UniTask<Vector4> DeserializeAsync(this Vector4 instance, Stream stream, long limit)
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
					case 13:
						instance.x = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 21:
						instance.y = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 29:
						instance.z = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					case 37:
						instance.w = await ProtocolParser.ReadSingleAsync(stream);
						continue;
				}
                Key key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
                // Field 0 is not valid in protobuf, so reading it means the stream is out of step.
                if (key.Field == 0u)
                {
					throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                }
                await ProtocolParser.SkipKeyAsync(stream, key);
            }
			return instance;
		}

        public static async UniTask SerializeAsync(this Vector4 instance, Stream stream)
		{
            long startPos = stream.Position;
            stream.Position += 4;
			await stream.WriteByteAsync(13);
			await ProtocolParser.WriteSingleAsync(stream, instance.x);
			await stream.WriteByteAsync(21);
			await ProtocolParser.WriteSingleAsync(stream, instance.y);
			await stream.WriteByteAsync(29);
			await ProtocolParser.WriteSingleAsync(stream, instance.z);
			await stream.WriteByteAsync(37);
			await ProtocolParser.WriteSingleAsync(stream, instance.w);

            long endPos = stream.Position;
            stream.Position = startPos;
            uint size = (uint)(endPos - startPos);
            // The layout assumes the size fills exactly the 4 reserved bytes; here 4 key bytes and
            // 16 float bytes plus the prefix give 24.
            await stream.WriteUIntAsync(size);
            stream.Position = endPos;
        }
	}
}
