using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using ActiproSoftware.Windows.Media;

namespace Sympholight.PropertyEditor.ValueEditors.StringValueEditor
{
    /// <summary>
    /// Interaction logic for StringPropertyEditorControl.xaml
    /// </summary>
    public partial class StringPropertyEditorControl : UserControl
    {
        /// <summary>
        /// Set only on the left mouse-down that will give the box focus; cleared on the next left
        /// mouse-up.
        /// </summary>
        private bool _firstTextBoxClick;

        public StringPropertyEditorControl()
        {
            InitializeComponent();
        }

        private void HandleEditBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Get the left-click
            if (e.ChangedButton == MouseButton.Left)
            {

                // Get the TextBox in the visual tree for the original source
                DependencyObject d = e.OriginalSource as DependencyObject;
                // OriginalSource may be an element inside the TextBox template, so walk up the
                // visual tree; d ends null if no TextBox is found.
                while (d != null)
                {
                    if (d is TextBox)
                        break;
                    else
                        d = VisualTreeHelper.GetParent(d);
                }
                TextBox textBox = d as TextBox;
                
                // The first click will focus the textbox, any following click will set the caret
                if ((textBox != null) && (!textBox.IsFocused))
                    _firstTextBoxClick = true;

            }

        }

        private void HandleEditBoxPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            // Get the left-up
            if (e.ChangedButton == MouseButton.Left)
            {

                // Get the TextBox in the visual tree for the original source
                DependencyObject d = e.OriginalSource as DependencyObject;
                while (d != null)
                {
                    if (d is TextBox)
                        break;
                    else
                        d = VisualTreeHelper.GetParent(d);
                }
                TextBox textBox = d as TextBox;

                // The first click will focus the control and it might have already set the caret
                // Now we can select all the text
                if (textBox != null)
                {

                    if (_firstTextBoxClick)
                        textBox.SelectAll();
                    // Cleared even when nothing was selected, so only the focusing click selects
                    // all and later clicks place the caret.
                    _firstTextBoxClick = false; // Reset the flag for the next time

                }

            }

        }

        private void HandleEditBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Get the left double-click
            if (e.ChangedButton == MouseButton.Left)
            {

                // Get the TextBox in the visual tree for the original source
                DependencyObject d = e.OriginalSource as DependencyObject;
                while (d != null)
                {
                    if (d is TextBox)
                        break;
                    else
                        d = VisualTreeHelper.GetParent(d);
                }
                TextBox textBox = d as TextBox;

                // Select all the text
                if (textBox != null)
                {
                    // Selects the whole text on a left double-click.
                    textBox.SelectAll();
                }
            }
        }
    }
}
