/*
 * Shows order text supplied by the caller and lets the user copy it to the clipboard as plain text
 * or close the window.
 */
using System.Windows;

namespace Sympholight.Hasp
{
      public partial class GeneratedOrderWindow
      {
            private readonly string _OrderStr;

            public GeneratedOrderWindow(string orderText)
            {
                  _OrderStr = orderText;
                  InitializeComponent();
                  // The text goes into the box on Loaded, while copying always uses the stored
                  // string, not the box contents.
                  Loaded += (_, __) => OrderBox.Selection.Text = _OrderStr;
            }

            private void HandleButtonClickCopyToClipboard(object sender, RoutedEventArgs e)
            {
                  Clipboard.SetText(_OrderStr, TextDataFormat.Text);
            }

            private void HandleButtonClickClose(object sender, RoutedEventArgs e)
            {
                  Close();
            }
      }
}
