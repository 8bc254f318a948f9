/*
 * Lets a label be edited in place. A double click swaps the label for a text box, and losing focus
 * or pressing Enter or Escape swaps back and pushes the text box's Text binding to its source.
 * Setting IsEditingAvailable to false closes an open editor the same way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Sympholight.Common.UserControls
{
    /// <summary>
    /// Interaction logic for EditBox.xaml
    /// </summary>
    public partial class EditBox : UserControl
    {
        public EditBox()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty IsEditingAvailableProperty = DependencyProperty.Register(
            "IsEditingAvailable",
            typeof (bool),
            typeof (UserControl),
            new PropertyMetadata(IsEditingAvailableChangedCallback));

        public bool IsEditingAvailable
        {
            get { return (bool) GetValue(IsEditingAvailableProperty); }
            set { SetValue(IsEditingAvailableProperty, value); }
        }
        
        public static readonly DependencyProperty ForegroundBrushProperty = DependencyProperty.Register(
            "ForegroundBrush",
            typeof(SolidColorBrush),
            typeof(UserControl));

        public SolidColorBrush ForegroundBrush
        {
            get { return GetValue(ForegroundBrushProperty) as SolidColorBrush; }
            set { SetValue(ForegroundBrushProperty, value); }
        }

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register(
            "TextContent",
            typeof(string),
            typeof(UserControl));

        public string TextContent
        {
            get { return GetValue(TextContentProperty) as string; }
            set { SetValue(TextContentProperty, value); }
        }

        private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The label is collapsed so that only one of the two elements takes space at a time.
            editTextbox.Visibility = Visibility.Visible;
            visibleLabel.Visibility = Visibility.Collapsed;
        }

        private void HandleTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Reacts only when the sender is this control's own text box.
            if (editTextbox != null && textBox == editTextbox)
            {
                editTextbox.Visibility = Visibility.Collapsed;
                visibleLabel.Visibility = Visibility.Visible;
                editTextbox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }

        private void HandleEditBoxKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (editTextbox == null || textBox != editTextbox) return;
            // Escape commits the text just as Enter does, since both call UpdateSource.
            if (e.Key == Key.Escape || e.Key == Key.Enter)
            {
                editTextbox.Visibility = Visibility.Collapsed;
                visibleLabel.Visibility = Visibility.Visible;
                editTextbox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }


        /// <summary>
        /// Runs on every change of the property, but only a change to false acts; true leaves the
        /// current view as it is. The UpdateSource call makes text typed so far reach the source
        /// when the editor is closed from outside.
        /// </summary>
        private static void IsEditingAvailableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editBox = d as EditBox;
            if (editBox != null && !(bool)e.NewValue)
            {
                editBox.editTextbox.Visibility = Visibility.Collapsed;
                editBox.visibleLabel.Visibility = Visibility.Visible;
                editBox.editTextbox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }
    }
}
