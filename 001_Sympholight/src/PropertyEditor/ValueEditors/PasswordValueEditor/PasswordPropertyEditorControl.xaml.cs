/*
 * Makes a WPF PasswordBox select its whole content when a left click first brings it into focus,
 * or on a left double-click. The preview mouse-down handler decides and records the choice in a
 * shared flag. The mouse-up handler acts on it and clears it. All three handlers find the
 * PasswordBox by walking up the visual tree from the element that was actually hit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Sympholight.PropertyEditor.ValueEditors.PasswordValueEditor
{
    /// <summary>
    /// Interaction logic for PasswordPropertyEditorControl.xaml
    /// </summary>
    public partial class PasswordPropertyEditorControl : UserControl
    {
        /// <summary>
        /// Carries the decision from press to release, since by release the box may already have
        /// focus.
        /// </summary>
        private bool selectAllOnMouseUp;
        public PasswordPropertyEditorControl()
        {
            this.InitializeComponent();
        }

        private void HandleEditBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
                // Climbs from the hit element, often an inner part of the box, to the nearest
                // PasswordBox ancestor; it ends null when the click was outside any.
                while (dependencyObject != null)
                {
                    if (dependencyObject is PasswordBox) break;
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                }
                PasswordBox passwordBox = dependencyObject as PasswordBox;
                // Only a click into an unfocused box is flagged, so clicking inside a box that
                // already has focus keeps normal caret placement.
                if ((passwordBox != null) && (!passwordBox.IsFocused)) selectAllOnMouseUp = true;
            }
        }

        private void HandleEditBoxPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
                while (dependencyObject != null)
                {
                    if (dependencyObject is PasswordBox) break;
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                }
                PasswordBox passwordBox = dependencyObject as PasswordBox;
                if (passwordBox != null)
                {
                    if (selectAllOnMouseUp) passwordBox.SelectAll();
                    // Cleared after use so later clicks in the now-focused box behave normally.
                    selectAllOnMouseUp = false;
                }
            }
        }
        private void HandleEditBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DependencyObject dependencyObject =
                    e.OriginalSource as DependencyObject;
                while (dependencyObject != null)
                {
                    if (dependencyObject is PasswordBox) break;
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                }
                PasswordBox passwordBox = dependencyObject as PasswordBox;
                // A double-click selects everything whether or not the box had focus.
                if (passwordBox != null) passwordBox.SelectAll();
            }
        }
    }
}
