namespace LoG.Core.Injection
{
	/// <summary>
	/// Implemented by objects that set themselves up once their fields are injected.
	/// </summary>
	public interface IInitialize
	{
		void Initialize();
	}
}
