/*
 * Code-behind for a ribbon window whose Cancel button closes it. The constructor wires the
 * button's Click to CloseWindow, and OnClosing removes that handler before the base closing logic
 * runs, so the handler is detached however the window is closed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    /// <summary>
    /// Interaktionslogik für AddMultipleControllerConfigurationDialog.xaml
    /// </summary>
    public partial class AddMultipleControllerConfigurationDialog : RibbonWindow
    {
        public AddMultipleControllerConfigurationDialog()
        {
            InitializeComponent();
            
            ButtonCancel.Click += this.CloseWindow;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            ButtonCancel.Click -= this.CloseWindow;
            
            base.OnClosing(e);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
