/*
 * Serializes a Ray as a size-prefixed protocol-buffers message holding direction and origin, each
 * a nested Vector3 written and read through Vector3Serializer. The writer back-fills the size
 * after the body. The reader stops exactly at that size and throws if a nested read runs past it.
 */
using LoG;
using SilentOrbit.ProtocolBuffers;
using System;
using System.IO;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace LoG
{
	public static class RaySerializer 
	{
		public static async UniTask<Ray> DeserializeStructAsync(this Ray instance, Stream stream)
		{
			long startPos = stream.Position;
			long limit = startPos + await StreamExtensions.ReadUIntAsync(stream);
			
			return await DeserializeAsync(instance, stream, limit);
		}

		private static async UniTask<Ray> DeserializeAsync(this Ray instance, Stream stream, long limit)
		{
			
			while(true)
			{
				// Landing exactly on the limit ends the message; overshooting means a nested value
				// consumed more bytes than the outer size allows.
				if(stream.Position >= limit){
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit"); 
				}
				
				int keyByte = await stream.ReadByteAsync();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch(keyByte)
				{
					// 10 and 18 are fields 1 and 2 with the length-delimited wire type; direction
					// is field 1 and origin is field 2, an order both sides must keep.
					case 10:
					{
						instance.direction = await Vector3Serializer.DeserializeStructAsync(default(UnityEngine.Vector3), stream);
						continue;
					}
					case 18:
					{
						instance.origin = await Vector3Serializer.DeserializeStructAsync(default(UnityEngine.Vector3), stream);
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

		public static async UniTask SerializeAsync(this Ray instance, Stream stream)
		{
			long startPos = stream.Position;
			stream.Position += 4;
			await stream.WriteByteAsync(10);
			//direction
			await Vector3Serializer.SerializeAsync(instance.direction, stream);

			await stream.WriteByteAsync(18);
			//origin
			await Vector3Serializer.SerializeAsync(instance.origin, stream);

			long endPos = stream.Position;
			stream.Position = startPos;
			uint size = (uint)(endPos - startPos);

			await stream.WriteUIntAsync(size);
			stream.Position = endPos;
		}
	}
}
