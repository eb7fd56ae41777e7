// Stand-in for Unity's UnityEngine.ParticleSystem (not the real engine): the members src/ calls.
// Nothing is simulated; a system keeps its settings.
namespace UnityEngine
{
	public enum ParticleSystemStopAction
	{
		None = 0,
		Destroy = 2
	}

	public class ParticleSystem : Component
	{
		private ParticleSystemStopAction _stopAction;

		/// <summary>A view of the system's settings: what is set on it is set on the system.</summary>
		public MainModule main => new MainModule(this);

		/// <summary>Stops the system and runs its stop action, as Unity does once its last particle is gone.</summary>
		public void Stop()
		{
			if (_stopAction == ParticleSystemStopAction.Destroy)
			{
				Destroy(gameObject);
			}
		}

		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system)
			{
				_system = system;
			}

			public ParticleSystemStopAction stopAction
			{
				get => _system._stopAction;
				set => _system._stopAction = value;
			}
		}
	}
}
