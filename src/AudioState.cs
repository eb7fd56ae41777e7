/*
 * Pairs a state group with a state value; the pair is valid only when both have a nonzero id.
 */
using UnityEngine;

namespace LoG
{
	[System.Serializable]
	public class AudioState
	{
		[SerializeField]
		private AudioObject _group;
		[SerializeField]
		private AudioObject _state;

		public bool IsValid => _group.IsValid && _state.IsValid;
		public AudioObject Group => _group;
		public AudioObject State => _state;
	}
}
