/*
 * Reads and writes a Plane as a size-prefixed protocol-buffers message. The writer reserves room
 * for the size, writes normal and distance, then goes back to fill the size in. The reader uses
 * that size as a hard end limit while it dispatches on key bytes. The normal is nested through
 * Vector3Serializer, and the stream must be seekable because Position is set directly.
 */
using LoG;
using SilentOrbit.ProtocolBuffers;
using System;
using System.IO;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace LoG
{
	public static class PlaneSerializer 
	{
		public static async UniTask<UnityEngine.Plane> DeserializeStructAsync(this UnityEngine.Plane instance, Stream stream)
		{
			long startPos = stream.Position;
			// The stored size counts from before the prefix, so limit is the position just past
			// the whole message.
			long limit = startPos + await StreamExtensions.ReadUIntAsync(stream);
			
			return await DeserializeAsync(instance, stream, limit);
		}

		private static async UniTask<UnityEngine.Plane> DeserializeAsync(this UnityEngine.Plane instance, Stream stream, long limit)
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
				// Key bytes are (field << 3) | wire type: 10 is field 1, length-delimited (the
				// nested Vector3), and 21 is field 2, a fixed 32-bit float.
				switch(keyByte)
				{
					case 10:
					{
						instance.normal = await Vector3Serializer.DeserializeStructAsync(default(UnityEngine.Vector3), stream);
						continue;
					}
					case 21:
					{
						instance.distance = await ProtocolParser.ReadSingleAsync(stream);
						continue;
					}
				}
				
				Key key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
				if(key.Field == 0)
					throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				
				await ProtocolParser.SkipKeyAsync(stream, key);
			}
			return instance;
		}

		public static async UniTask SerializeAsync(this UnityEngine.Plane instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(10);
			//normal
			await Vector3Serializer.SerializeAsync(instance.normal, stream);

			await stream.WriteByteAsync(21);
			//distance
			await ProtocolParser.WriteSingleAsync(stream, instance.distance);

			long endPos = stream.Position;
			stream.Position = startPos;
			uint size = (uint)(endPos - startPos);

			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
