/*
 * Dialog that edits one integer held in HoriontalOffsetEditBox and closes with DialogResult true
 * for OK or Enter and false for Cancel or Escape.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Editors;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// Interaction logic for DuplicateDialog.xaml
    /// </summary>
    public partial class DuplicateDialog : Window
    {
        public DuplicateDialog()
        {
            InitializeComponent();
            // Focus goes to the offset box on opening, so typing edits the value at once.
            HoriontalOffsetEditBox.Focus();
        }

        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void HandleDuplicateEditBoxPreviewKeyUp(Object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Setting DialogResult closes the window, so Enter and Escape end the dialog as soon
            // as the key is released.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                DialogResult = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                DialogResult = false;
            }
            else
            {
                //Workaround because Value is not updated
                MaskedTextBox editor = e.OriginalSource as MaskedTextBox;
                // Only text that parses as an invariant-culture integer is copied to Value; e.g.
                // "12" sets 12, while "" or "1a" leaves Value unchanged.
                if (null != editor && (!String.IsNullOrEmpty(editor.Text)))
                {
                    int newIntvalue;
                    if (Int32.TryParse(editor.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out newIntvalue))
                    {
                        if (HoriontalOffsetEditBox.Value != newIntvalue)
                        {
                            HoriontalOffsetEditBox.Value = newIntvalue;
                        }
                    }
                }
            }
        }

        private void HandleWindowPreviewMouseWheel(Object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves the value by exactly 1, whatever the size of Delta; a zero
            // Delta changes nothing.
            if (e.Delta < 0)
            {
                HoriontalOffsetEditBox.Value = HoriontalOffsetEditBox.Value - 1;
            }
            if (e.Delta > 0)
            {
                HoriontalOffsetEditBox.Value = HoriontalOffsetEditBox.Value + 1;
            }
        }
    }
}
