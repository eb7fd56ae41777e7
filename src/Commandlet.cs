/*
 * Base for a prefab-loaded component that runs one task in Initialize, Execute and Shutdown phases
 * and signals the end of each phase through a weak event. Initialize appends the serialized
 * arguments to the injected CommandLine, so overrides need to call the base.
 */
using UnityEngine;
using LoG.Core.Injection;

namespace LoG
{
	public abstract class Commandlet : MonoBehaviour
	{
		public WeakEvent EventInitializeCompleted;
		public WeakEvent EventExecuteCompleted;
		public WeakEvent<bool> EventShutdownCompleted;

		[LoG.Core.Injection.InjectField]
		protected CommandLine _commandLine;

		[SerializeField]
		protected string _commandLineArgs;

		[InjectField]
		public Injector Injector { get; private set; }

		public virtual void Initialize()
		{
			_commandLine.Add(_commandLineArgs);
		}

		public virtual void Execute()
		{
		}

		public virtual void Shutdown()
		{
		}
		
		protected virtual void OnInitializeComplete()
		{
			EventInitializeCompleted.Raise();
		}

		protected virtual void OnExecuteComplete()
		{
			EventExecuteCompleted.Raise();
		}

		protected virtual void OnShutdownComplete(bool isQuitting)
		{
			// The quitting flag is passed through to listeners unchanged.
			EventShutdownCompleted.Raise(isQuitting);
		}
	}
}
