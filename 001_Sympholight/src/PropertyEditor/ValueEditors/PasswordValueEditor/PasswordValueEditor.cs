/*
 * Edits SecureString values in the property grid and keeps a PasswordBox's text in step with a
 * SecureString attached property. The editor declares SecureString as its property type and
 * supplies only a component resource key, so its template comes from resources rather than from a
 * template or selector. PasswordBinding converts between plain strings and SecureString through
 * Security helpers. A new Password value is pushed into the box, and when Attach is true the box's
 * text is copied back each time it loses keyboard focus. A private flag set around that copy-back
 * keeps OnPasswordChanged from writing the value straight back into the box.
 */
namespace Sympholight.PropertyEditor.ValueEditors.PasswordValueEditor
{
    using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
    using Torverex.Base.Utils;
    using System.Security;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class PasswordPropertyEditor : PropertyEditor
    {
        // Define key for lookup data template from resource;
        private static ComponentResourceKey _dataTemplateKey;

        public PasswordPropertyEditor()
        {
            this.PropertyType = typeof(SecureString);
        }

        /// <summary>
        /// Data template to be bound
        /// </summary>
        public override DataTemplate ValueTemplate
        {
            get
            {
                // The setter discards assigned values, so this stays null.
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the resource key for the data template associated with this editor.
        /// </summary>
        public override object ValueTemplateKey
        {
            get
            {
                return _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(PasswordPropertyEditor), "PasswordPropertyEditorDataTemplate"));
            }            
        }

        public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
        {
            get
            {
                return null;
            }

            set
            {
            }        
        }
    }

    public static class PasswordBinding
    {
        /// <summary>
        /// The default SecureString is a single instance that becomes the default for every object
        /// that has not set a value.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                    "Password",
                    typeof(SecureString),
                    typeof(PasswordBinding),
                    new FrameworkPropertyMetadata(new SecureString(), OnPasswordChanged));

        public static readonly DependencyProperty AttachProperty =
                    DependencyProperty.RegisterAttached(
                            "Attach",
                            typeof(bool),
                            typeof(PasswordBinding),
                            new PropertyMetadata(false, Attach));

        /// <summary>
        /// Set only while the box's own text is being copied into Password.
        /// </summary>
        private static readonly DependencyProperty _isUpdatingProperty =
                    DependencyProperty.RegisterAttached(
                            "_isUpdating",
                            typeof(bool),
                            typeof(PasswordBinding));

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(_isUpdatingProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(_isUpdatingProperty);
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // Removing the handler when the old value was true keeps repeated toggling from
            // subscribing it more than once.
            if ((bool)e.OldValue)
            {
                passwordBox.PreviewLostKeyboardFocus -= HandlePasswordBoxOnPreviewLostKeyboardFocus;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PreviewLostKeyboardFocus += HandlePasswordBoxOnPreviewLostKeyboardFocus;
            }
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // During a copy-back the box already holds this text, so reassigning Password is
            // skipped.
            if (GetIsUpdating(passwordBox) == false)
            {
                passwordBox.Password = Torverex.Base.Utils.Security.ConvertToUnsecureString((SecureString)e.NewValue);
            }
        }

        /// <summary>
        /// The stored value is a SecureString; both accessors convert, so callers see and pass
        /// plain strings.
        /// </summary>
        public static string GetPassword(DependencyObject dp)
        {
            return Torverex.Base.Utils.Security.ConvertToUnsecureString((SecureString)dp.GetValue(PasswordProperty));
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, Torverex.Base.Utils.Security.ConvertToSecureString(value));
        }

        private static void HandlePasswordBoxOnPreviewLostKeyboardFocus(object sender,KeyboardFocusChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // The flag must be raised before SetPassword, because that call fires
            // OnPasswordChanged synchronously; it is cleared again afterwards so later external
            // changes reach the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
