/*
 * Base state whose enter, exit and editor-shutdown hooks do nothing unless overridden.
 */
namespace LoG
{
	public abstract class State
	{
		public virtual void OnEnter()
		{}

		public virtual void OnExit()
		{}

		public virtual void ShutdownEditor()
		{}

		public override string ToString()
		{
			return GetType().FullName;
		}
	}
}
