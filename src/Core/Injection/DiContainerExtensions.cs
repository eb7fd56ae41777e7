using Zenject;

namespace LoG.Core.Injection
{
	public static class DiContainerExtensions
	{
		/// <summary>
		/// Injects the instance, initializes it when it is an IInitialize and returns it.
		/// </summary>
		public static T InjectInstance<T>(DiContainer container, T instance)
		{
			container.Inject(instance);
			(instance as IInitialize)?.Initialize();
			return instance;
		}
	}
}
