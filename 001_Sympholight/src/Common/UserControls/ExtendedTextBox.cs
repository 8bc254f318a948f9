using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sympholight.Common.UserControls
{
	/// <summary>
	/// Class for a Text Box
	/// </summary>
    public class ExtendedTextBox : TextBox
    {
        private string restoreValue;

		/// <summary>
		/// Constructor
		/// </summary>
        public ExtendedTextBox()
        {
            Loaded += OnExtendedTextBoxLoaded;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Called when we are focused and overloaded
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // The text at focus time becomes the value that Escape restores.
            restoreValue = Text;
            SelectAll();
        }

        /// <summary>
        /// Called when a Key is pressed and overloaded
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }

            switch (e.Key)
			{
				case Key.Escape:
					// Escape only reverts the text; focus stays in the box.
					Text = restoreValue;
					break;
			}
        }

        private void OnExtendedTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            // set all Text properties to update Source property
            BindingExpression textBinding = GetBindingExpression(TextProperty);
            textBinding?.UpdateTarget();
            // The box takes focus as soon as it is loaded, so the most recently loaded instance
            // wins.
            Focus(this);
        }

        private static void Focus(ExtendedTextBox input)
        {
            Focus(input as FrameworkElement);
            input.BringIntoView();
        }

        private static void Focus(FrameworkElement input)
        {
            // If focus fails, for example while not yet focusable, it retries once at render
            // priority.
            if (!input.Focus())
                input.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                    (System.Threading.ThreadStart)(() => input.Focus()));
        }
    }
}
