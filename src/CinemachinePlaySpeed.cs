/*
 * On Awake, sets the speed of the root playable of a PlayableDirector on the same GameObject;
 * nothing happens if there is no director.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;

namespace LoG
{
	public class CinemachinePlaySpeed : MonoBehaviour
	{
		[FormerlySerializedAs("playSpeed")]
		[SerializeField]
		private float _playSpeed = 1f;

		void Awake()
		{
			PlayableDirector playable = GetComponent<PlayableDirector>();
			if (playable != null)
			{
				playable.playableGraph.GetRootPlayable(0).SetSpeed(_playSpeed);
			}
		}
	}
}
