/*
 * A user control that exposes a DaliMemoryBanks value as a dependency property, which binds
 * two-way by default. Its edit button opens a script dialog on the current content. The result is
 * written back only after the dialog is confirmed. Every write is a new instance, never a change
 * to the existing Content.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Torverex.Dali;
using Torverex.Dali.Annotations;

namespace Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor
{
	public partial class DaliMemoryBanksEditorControl : UserControl, INotifyPropertyChanged
	{
		public static readonly DependencyProperty DaliMemoryBanksProperty =
			DependencyProperty.Register("DaliMemoryBanks", typeof(DaliMemoryBanks), typeof(DaliMemoryBanksEditorControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		
		public DaliMemoryBanksEditorControl()
		{
			InitializeComponent();
		}

		public DaliMemoryBanks DaliMemoryBanks { get => (DaliMemoryBanks)GetValue(DaliMemoryBanksProperty);
			set {
				SetValue(DaliMemoryBanksProperty, value);
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void HandleEditScriptButtonClick(object sender, RoutedEventArgs e)
		{
			var scriptContent = DaliMemoryBanks.Content;
			var daliMemoryBanksScriptDialog = new DaliMemoryBanksScriptDialog(scriptContent, false);
			var dialogResult = daliMemoryBanksScriptDialog.ShowDialog();
			// ShowDialog returns a nullable bool, so a false or null result (cancel or close)
			// leaves the property untouched.
			if (dialogResult != true)
			{
				return;
			}
			var source = daliMemoryBanksScriptDialog.MemoryBanksScript;
			// The edited script is kept only if ScriptToMemoryBanks accepts it, and the decoded
			// result is discarded; a rejected script falls back to a fresh instance holding the
			// previous content.
			if (DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks(source, out var _))
			{
				// A new instance differs by reference, since object.Equals is not overridden, so
				// the property system sees a change and pushes it through the two-way binding.
				SetValue(DaliMemoryBanksProperty, new DaliMemoryBanks(source));
			}
			else
			{
				SetValue(DaliMemoryBanksProperty, new DaliMemoryBanks(scriptContent));
			}
		}
	}
}
