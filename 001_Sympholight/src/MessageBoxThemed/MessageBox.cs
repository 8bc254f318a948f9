using System.Windows;

namespace Sympholight.MessageBoxThemed
{
	/// <summary>
	/// The application's message box: shows a message box over the given owner, or over the main
	/// window when no owner is given.
	/// </summary>
	public static class MessageBox
	{
		public static MessageBoxResult Show(string messageBoxText)
		{
			return Show(null, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(string messageBoxText, string caption)
		{
			return Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
		{
			return Show(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return Show(null, messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			return Show(null, messageBoxText, caption, button, icon, defaultResult);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText)
		{
			return Show(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
		{
			return Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
		{
			return Show(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			owner = owner ?? Application.Current?.MainWindow;
			return owner != null
				? System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult)
				: System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
		{
			owner = owner ?? Application.Current?.MainWindow;
			return owner != null
				? System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult, options)
				: System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options);
		}
	}
}
