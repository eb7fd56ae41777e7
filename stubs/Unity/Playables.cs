// Stand-in for Unity's UnityEngine.Playables director, graph and playable (not the real engine):
// the members src/ calls. A director's graph, made when it wakes, holds one root playable: its timeline.
using System.Runtime.CompilerServices;

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour
	{
		public PlayableGraph playableGraph { get; private set; }

		private void Awake()
		{
			playableGraph = new PlayableGraph(new Playable(new StrongBox<double>(1.0)));
		}
	}

	public struct PlayableGraph
	{
		private readonly Playable[] _roots;

		internal PlayableGraph(params Playable[] roots)
		{
			_roots = roots;
		}

		public Playable GetRootPlayable(int index) => _roots[index];
	}

	/// <summary>A handle: copies of it share the playable's speed.</summary>
	public struct Playable
	{
		private readonly StrongBox<double> _speed;

		internal Playable(StrongBox<double> speed)
		{
			_speed = speed;
		}

		public void SetSpeed(double value) => _speed.Value = value;

		public double GetSpeed() => _speed.Value;
	}
}
