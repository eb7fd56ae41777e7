/*
 * Value-type user identifier laid out as two 64-bit halves. The constructors fill only the low
 * half, so the high half is zero for every value built here. Equality, ordering, hashing and the
 * hex string use both halves, while the conversions to ulong and CSteamID keep only the low half.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Steamworks;
using static Steamworks.CSteamID;

namespace LoG
{
	[Serializable]
	[StructLayout(LayoutKind.Explicit)]
	public struct UserId : IComparable<UserId>
	{
		public static readonly UserId Invalid = new UserId(0);

		[FieldOffset(0)] private ulong _idLow;
		[FieldOffset(8)] private ulong _idHigh;

		public UserId(ulong id)
		{
			_idLow = id;
			_idHigh = 0;
		}

		public UserId(int id)
		{
			// A negative id is sign-extended, so -1 becomes 0xFFFFFFFFFFFFFFFF.
			_idLow = (ulong)id;
			_idHigh = 0;
		}

		public static explicit operator ulong(UserId userId)
		{
			return userId._idLow;
		}

		public static explicit operator CSteamID(UserId userId)
		{
			return new CSteamID(userId._idLow);
		}

		public static bool operator ==(UserId id0, UserId id1)
		{
			return (id0._idLow == id1._idLow) && (id0._idHigh == id1._idHigh);
		}

		public static bool operator !=(UserId id0, UserId id1)
		{
			return (id0._idLow != id1._idLow) || !(id0._idHigh == id1._idHigh);
		}

		public int CompareTo(UserId other)
		{
			// Orders by the low half first and uses the high half only to break ties.
			var comparer = Comparer<ulong>.Default;
			var comparison = comparer.Compare(_idLow, other._idLow);
			if (comparison != 0)
			{
				return comparison;
			}

			return comparer.Compare(_idHigh, other._idHigh);
		}

		public override int GetHashCode()
		{
			int RotateLeft(int value, int count)
			{
				return (value << count) | (value >> (32 - count));
			}

			// XORs the low half's hash with the high half's hash moved by 16 bits; when the high
			// half is zero, the result is just the low half's hash.
			return _idLow.GetHashCode() ^ RotateLeft(_idHigh.GetHashCode(), 16);
		}

		public override bool Equals(object other)
		{
			if (other is UserId typedOther)
			{
				return typedOther == this;
			}
			else if (other is ulong)
			{
				// Comparing against a ulong is only defined while the high half is zero; otherwise
				// this throws rather than returning false.
				if (_idHigh != 0)
				{
					throw new System.ArgumentOutOfRangeException("_idHigh", "Unsupported operation, checking for equality between 128-bit UserId and ulong");
				}
				return ((ulong)other) == _idLow;
			}

			return false;
		}

		public override string ToString()
		{
			// Always 32 hex digits, high half first; id 255 gives sixteen zeros followed by
			// "00000000000000FF".
			return string.Format("{0:X16}{1:X16}", _idHigh, _idLow);
		}
	}
}
