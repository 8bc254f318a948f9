/*
 * Attached bool property for text boxes that selects all of their text whenever its value changes.
 * The default is true, and the callback fires only on a change, so leaving it at the default
 * selects nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sympholight.EffectTemplateLibrary.ViewModel
{
    public static class TextBoxBehaviour
    {
        public static readonly DependencyProperty SelectAllAttachedProperty = DependencyProperty.RegisterAttached(
            A.MF.IQ(74707),
            typeof(bool),
            typeof(TextBoxBehaviour),
            new UIPropertyMetadata(true, SelectAllPropertyChanged));

        /// <summary>
        /// Any change triggers selection, whatever the new value, so setting it to false also
        /// selects all; targets that are not text boxes are ignored.
        /// </summary>
        private static void SelectAllPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is TextBoxBase control)
            {
                control.SelectAll();
            }
        }

        public static bool GetSelectAll(TextBoxBase target)
        {
            return (bool)target.GetValue(SelectAllAttachedProperty);
        }

        public static void SetSelectAll(TextBoxBase target, bool value)
        {
            target.SetValue(SelectAllAttachedProperty, value);
        }
    }
}
