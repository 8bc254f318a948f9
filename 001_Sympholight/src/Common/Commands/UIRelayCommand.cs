using System;
using System.Windows.Input;

namespace Sympholight.Common.Commands
{
	/// <summary>
	/// A relay command that also carries what a menu shows for it: its text and its key gesture.
	/// </summary>
	public class UIRelayCommand : RelayCommand
	{
		public UIRelayCommand(string text, Action<object> execute, Predicate<object> canExecute, Key key, ModifierKeys modifiers)
			: base(execute, canExecute)
		{
			Text = text;
			InputGesture = new KeyGesture(key, modifiers);
		}

		public string Text { get; }

		public KeyGesture InputGesture { get; }
	}
}
