using System;

namespace Sympholight
{
	/// <summary>
	/// What the editors of the tool share: the focus target that commands changing the setup
	/// (devices, layouts, wiring) name, so that doing or undoing them brings the setup to the front.
	/// </summary>
	public static class ApplicationConstants
	{
		/// <summary>
		/// Raised when a setup command asks for the setup to be shown; the main window answers it.
		/// </summary>
		public static event EventHandler SetupFocusRequested;

		public static void FocusSetup()
		{
			SetupFocusRequested?.Invoke(null, EventArgs.Empty);
		}
	}
}
