/*
 * Select-all click behaviour and focus-time commit for the string editor's text box. The preview
 * mouse handlers walk up from the clicked element to its enclosing TextBox. A left press on an
 * unfocused box sets a flag, and the matching release selects all its text, so only the click that
 * brings focus selects everything. A double-click always selects all. Losing keyboard focus pushes
 * EditBoxName's text to its binding source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Sympholight.PropertyEditor.ValueEditors.StringPropertyEditor
{
    /// <summary>
    /// StringPropertyEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class StringPropertyEditorControl : UserControl
    {
        public StringPropertyEditorControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Set by a left press on a TextBox that is not yet focused, and read and cleared by the
        /// next left release over a TextBox. A release outside any TextBox leaves it set.
        /// </summary>
        private bool _isCacheEditBoxFocused;

        // 3个子函数用以获得一个点击权利，解决鼠标抬起选取时再次选取的问题
        private void HandleEditBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The hit element can be a part inside the TextBox's template, so the loop climbs
                // the visual tree until it reaches a TextBox. If none is found, container ends as
                // null.
                var container = e.OriginalSource as DependencyObject;
                while (container is not null)
                {
                    if (container is TextBox)
                    {
                        break;
                    }
                    container = VisualTreeHelper.GetParent(container);
                }

                TextBox textBox = container as TextBox;
                // At preview time the press has not yet been handled by the box, so IsFocused
                // still shows whether this click is the one that gives it focus.
                if (textBox is not null && !textBox.IsFocused)
                {
                    _isCacheEditBoxFocused = true;
                }
            }
        }

        private void HandleEditBoxPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var container = e.OriginalSource as DependencyObject;
                while (container is not null)
                {
                    if (container is TextBox)
                    {
                        break;
                    }
                    container = VisualTreeHelper.GetParent(container);
                }

                TextBox textBox = container as TextBox;
                if (textBox is not null)
                {
                    // Selecting on release rather than on press makes the selection after the
                    // press has been fully processed. Later clicks inside an already focused box
                    // leave the caret alone.
                    if (_isCacheEditBoxFocused)
                    {
                        textBox.SelectAll();
                    }
                    _isCacheEditBoxFocused = false;
                }
            }
        }

        private void HandleEditBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var container = e.OriginalSource as DependencyObject;
                while (container is not null)
                {
                    if (container is TextBox)
                    {
                        break;
                    }
                    container = VisualTreeHelper.GetParent(container);
                }

                TextBox textBox = container as TextBox;
                if (textBox is not null)
                {
                    textBox.SelectAll();
                }
            }
        }

        private void HandleEditBoxPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // 议题2.x版本问题，加入这两个操作之后，鼠标失去焦点之后能更新属性的值。
            BindingExpression binding = EditBoxName.GetBindingExpression(TextBox.TextProperty);
            if (binding is not null)
            {
                binding.UpdateSource();
            }
        }

    }
}
