/*
 * Contract for a console overlay with a visibility flag and change event, text output, per-frame
 * hooks and shutdown.
 */
using Zenject;

namespace LoG
{
	public interface IConsoleUI : Core.Injection.IInitialize, IInitialize
	{
		WeakEvent<bool> EventVisibilityChanged { get; set;}

		void Shutdown();
		void OutputString(string message);

		bool IsVisible { get; }
		void SetVisibility(bool isVisible);

		void Frame();
		void LateFrame();
	}
}
