/*
 * Attached properties that make a TextBox hand its text to the attached Text property only when
 * keyboard focus is leaving it, not on each keystroke. Setting Attach to true subscribes the box's
 * PreviewLostKeyboardFocus, whose handler copies TextBox.Text into Text; OnTextChanged copies any
 * other change of Text into TextBox.Text. A private per-box flag, raised only around the
 * focus-loss copy, keeps that copy from being written back into the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sympholight.PropertyEditor.ValueEditors.StringValueEditor
{
    public static class StringBinding
    {
        /// <summary>
        /// Defaults to an empty string, and the metadata sets no two-way binding default.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached
            (
                "Text",
                typeof(string),
                typeof(StringBinding),
                new FrameworkPropertyMetadata(string.Empty, OnTextChanged)
            );
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached
            (
                "Attach",
                typeof(bool),
                typeof(StringBinding),
                new PropertyMetadata(false, OnAttachChanged)
            );
        private static readonly DependencyProperty _isUpdatingProperty =
            DependencyProperty.RegisterAttached("_IsUpdating", typeof(bool), typeof(StringBinding));

        private static bool Get_isUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(_isUpdatingProperty);
        }

        private static void Set_isUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(_isUpdatingProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
                return;

            // Removing on the old value before adding on the new keeps at most one handler per
            // box; objects that are not a TextBox are ignored.
            if ((bool)e.OldValue)
                textBox.PreviewLostKeyboardFocus -= OnPreviewLostKeyboardFocus;

            if ((bool)e.NewValue)
                textBox.PreviewLostKeyboardFocus += OnPreviewLostKeyboardFocus;
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            // Skipped while the flag is raised, so only outside changes reach the box.
            if (textBox != null && !Get_isUpdating(textBox))
                textBox.Text = (string)e.NewValue;
        }

        public static string GetText(DependencyObject dp)
        {
            return (string)dp.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject dp, string value)
        {
            dp.SetValue(TextProperty, value);
        }

        private static void OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // The flag must be set before SetText and cleared after it; otherwise
                // OnTextChanged would assign the text back into the box it was just read from.
                Set_isUpdating(textBox, true);
                SetText(textBox, textBox.Text);
                Set_isUpdating(textBox, false);
            }
        }
    }
}
