/*
 * Writes a Quaternion as a size-prefixed protocol-buffers message of four fixed 32-bit floats, x,
 * y, z and w, and reads it back using the prefix as the end limit. The reader fills and returns a
 * copy of the value passed in, so any component absent from the stream keeps that value. Unknown
 * fields are parsed and skipped, so extra fields do not break reading.
 */
using LoG;
using SilentOrbit.ProtocolBuffers;
using System;
using System.IO;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace LoG
{
	public static class QuaternionSerializer 
	{
		public static async UniTask<UnityEngine.Quaternion> DeserializeStructAsync(this UnityEngine.Quaternion instance, Stream stream)
		{
			long startPos = stream.Position;
			long limit = startPos + await StreamExtensions.ReadUIntAsync(stream);
			
			return await DeserializeAsync(instance, stream, limit);
		}

		private static async UniTask<UnityEngine.Quaternion> DeserializeAsync(this UnityEngine.Quaternion instance, Stream stream, long limit)
		{
			
			while(true)
			{
				if(stream.Position >= limit){
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit"); 
				}
				
				int keyByte = await stream.ReadByteAsync();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				// Each key byte is (field << 3) | 5, the fixed32 wire type: 13, 21, 29 and 37 are
				// fields 1 to 4.
				switch(keyByte)
				{
					case 13:
					{
						instance.x = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					}
					case 21:
					{
						instance.y = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					}
					case 29:
					{
						instance.z = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					}
					case 37:
					{
						instance.w = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					}
				}
				
				// Any other byte starts a key that may span several varint bytes; ReadKeyAsync
				// finishes it from this first byte and SkipKeyAsync steps over its value.
				Key key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
				if(key.Field == 0)
					throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				
				await ProtocolParser.SkipKeyAsync(stream, key);
			}
			return instance;
		}

		public static async UniTask SerializeAsync(this UnityEngine.Quaternion instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(13);
			//x
			await ProtocolParser.WriteSingleAsync(stream, instance.x);

			await stream.WriteByteAsync(21);
			//y
			await ProtocolParser.WriteSingleAsync(stream, instance.y);

			await stream.WriteByteAsync(29);
			//z
			await ProtocolParser.WriteSingleAsync(stream, instance.z);

			await stream.WriteByteAsync(37);
			//w
			await ProtocolParser.WriteSingleAsync(stream, instance.w);

			long endPos = stream.Position;
			stream.Position = startPos;
			// The size includes the reserved prefix, matching the reader's limit from startPos:
			// four fields of 1 key byte plus 4 float bytes give 20, plus the 4 reserved bytes
			// makes 24.
			uint size = (uint)(endPos - startPos);

			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
