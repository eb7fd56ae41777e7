/*
 * Serializable audio-system identifier: a 16-byte GUID plus an integer id, where an id of zero
 * means invalid.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace LoG
{
	[System.Serializable]
	public class AudioObject
	{
		public byte[] Guid => _guid;
		public uint Id => (uint)_id;
		public bool IsValid => _id != 0;

		[SerializeField]
		private byte[] _guid = new byte[16];

		[FormerlySerializedAs("_eventId")]
		[SerializeField]
		private int _id;
	}
}
