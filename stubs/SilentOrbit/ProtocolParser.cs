// Stand-in for SilentOrbit's ProtocolParser (not the real package): the protocol-buffer wire
// reading and writing that src/'s save games and serializers call.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace SilentOrbit.ProtocolBuffers
{
	/// <summary>
	/// Protocol-buffer wire types, the low three bits of a key.
	/// </summary>
	public enum Wire
	{
		Varint = 0,
		Fixed64 = 1,
		LengthDelimited = 2,
		Start = 3,
		End = 4,
		Fixed32 = 5
	}

	/// <summary>
	/// A field key: (Field &lt;&lt; 3) | WireType.
	/// </summary>
	public class Key
	{
		public uint Field { get; }

		public Wire WireType { get; }

		public Key(uint field, Wire wireType)
		{
			Field = field;
			WireType = wireType;
		}
	}

	public class ProtocolBufferException : Exception
	{
		public ProtocolBufferException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Reads and writes values by the protocol-buffer wire rules: varints, little-endian fixed32
	/// and length-delimited bytes. The work is done at once; the tasks come back completed.
	/// </summary>
	public static class ProtocolParser
	{
		private static readonly Dictionary<uint, Type> _types = new();

		public static Task<uint> ReadUInt32Async(Stream stream) => Task.FromResult((uint)ReadVarint(stream));

		public static Task<ulong> ReadUInt64Async(Stream stream) => Task.FromResult(ReadVarint(stream));

		public static Task<bool> ReadBoolAsync(Stream stream) => Task.FromResult(ReadVarint(stream) != 0);

		public static Task<float> ReadSingleAsync(Stream stream) => Task.FromResult(BinaryPrimitives.ReadSingleLittleEndian(ReadExactly(stream, 4)));

		public static Task<byte[]> ReadBytesAsync(Stream stream) => Task.FromResult(ReadExactly(stream, (int)ReadVarint(stream)));

		public static Task<string> ReadStringAsync(Stream stream) => Task.FromResult(Encoding.UTF8.GetString(ReadExactly(stream, (int)ReadVarint(stream))));

		public static Task WriteUInt32Async(Stream stream, uint value) => WriteUInt64Async(stream, value);

		public static Task WriteUInt64Async(Stream stream, ulong value)
		{
			while (value >= 0x80)
			{
				stream.WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			stream.WriteByte((byte)value);
			return Task.CompletedTask;
		}

		public static Task WriteBoolAsync(Stream stream, bool value) => WriteUInt64Async(stream, value ? 1UL : 0UL);

		public static Task WriteSingleAsync(Stream stream, float value)
		{
			var bytes = new byte[4];
			BinaryPrimitives.WriteSingleLittleEndian(bytes, value);
			stream.Write(bytes);
			return Task.CompletedTask;
		}

		public static Task WriteBytesAsync(Stream stream, byte[] value)
		{
			WriteUInt64Async(stream, (ulong)value.Length);
			stream.Write(value);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Reads the rest of a key whose first byte was already read.
		/// </summary>
		public static Task<Key> ReadKeyAsync(byte firstByte, Stream stream)
		{
			ulong key = firstByte < 0x80 ? firstByte : (firstByte & 0x7FUL) | (ReadVarint(stream) << 7);
			return Task.FromResult(new Key((uint)(key >> 3), (Wire)(key & 7)));
		}

		/// <summary>
		/// Skips the value of the key by its wire type; a group is skipped up to its end key.
		/// </summary>
		public static async Task SkipKeyAsync(Stream stream, Key key)
		{
			switch (key.WireType)
			{
				case Wire.Varint:
					ReadVarint(stream);
					break;
				case Wire.Fixed64:
					stream.Seek(8, SeekOrigin.Current);
					break;
				case Wire.Fixed32:
					stream.Seek(4, SeekOrigin.Current);
					break;
				case Wire.LengthDelimited:
					stream.Seek((long)ReadVarint(stream), SeekOrigin.Current);
					break;
				case Wire.Start:
					while (true)
					{
						Key inner = await ReadKeyAsync((byte)ReadByte(stream), stream);
						if (inner.WireType == Wire.End)
						{
							if (inner.Field != key.Field)
								throw new ProtocolBufferException("Group end does not match its start");
							break;
						}
						await SkipKeyAsync(stream, inner);
					}
					break;
				default:
					throw new ProtocolBufferException("Unknown wire type: " + key.WireType);
			}
		}

		/// <summary>
		/// A stable id for a type: the FNV-1a hash of its full name, the same in every run.
		/// </summary>
		public static uint CalculateTypeId(Type type)
		{
			uint hash = 2166136261;
			foreach (char c in type.FullName)
				hash = (hash ^ c) * 16777619;
			return hash;
		}

		/// <summary>
		/// Creates the class with this type id, looked up among the loaded classes marked
		/// [ProtoSerialize] (matched by the attribute's name).
		/// </summary>
		public static object CreateInstance(uint typeId)
		{
			lock (_types)
			{
				if (!_types.ContainsKey(typeId))
				{
					Assembly self = typeof(ProtocolParser).Assembly;
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						// Only this assembly and those built against it can hold such classes.
						if (assembly != self && !Array.Exists(assembly.GetReferencedAssemblies(), name => name.Name == self.GetName().Name))
							continue;
						foreach (Type type in assembly.GetTypes())
						{
							foreach (CustomAttributeData attribute in type.GetCustomAttributesData())
							{
								if (attribute.AttributeType.Name == "ProtoSerializeAttribute")
									_types[CalculateTypeId(type)] = type;
							}
						}
					}
				}
				if (!_types.TryGetValue(typeId, out Type found))
					throw new ProtocolBufferException("Unknown type id: " + typeId);
				return Activator.CreateInstance(found);
			}
		}

		internal static int ReadByte(Stream stream)
		{
			int b = stream.ReadByte();
			if (b == -1)
				throw new EndOfStreamException();
			return b;
		}

		internal static byte[] ReadExactly(Stream stream, int count)
		{
			var bytes = new byte[count];
			stream.ReadExactly(bytes);
			return bytes;
		}

		private static ulong ReadVarint(Stream stream)
		{
			ulong value = 0;
			for (int shift = 0; shift < 70; shift += 7)
			{
				int b = ReadByte(stream);
				value |= (ulong)(b & 0x7F) << shift;
				if (b < 0x80)
					return value;
			}
			throw new ProtocolBufferException("Varint longer than 10 bytes");
		}
	}

	/// <summary>
	/// Single bytes and the 4-byte little-endian size prefix of a message.
	/// </summary>
	public static class StreamExtensions
	{
		/// <summary>
		/// The next byte, or -1 at the end of the stream.
		/// </summary>
		public static Task<int> ReadByteAsync(this Stream stream) => Task.FromResult(stream.ReadByte());

		public static Task WriteByteAsync(this Stream stream, byte value)
		{
			stream.WriteByte(value);
			return Task.CompletedTask;
		}

		public static Task<uint> ReadUIntAsync(this Stream stream) =>
			Task.FromResult(BinaryPrimitives.ReadUInt32LittleEndian(ProtocolParser.ReadExactly(stream, 4)));

		public static Task WriteUIntAsync(this Stream stream, uint value)
		{
			var bytes = new byte[4];
			BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
			stream.Write(bytes);
			return Task.CompletedTask;
		}
	}
}
