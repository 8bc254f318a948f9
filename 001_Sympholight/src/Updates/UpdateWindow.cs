using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Sympholight.Updates
{
    /// <summary>
    /// Asks whether an available update is downloaded and installed now; the dialog result is
    /// <c>true</c> when the user agrees.
    /// </summary>
    public class UpdateWindow : RibbonWindow
    {
        public UpdateWindow(string currentVersion, string newVersion, string installerPath)
        {
            Title = Properties.Resources.UpdateWindow_TorveRexSYMPHOLIGHTUpdateCheck_Title;
            SizeToContent = SizeToContent.WidthAndHeight;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = Properties.Resources.UpdateWindow_AnUpdateForTorveRexSYMPHOLIGHTIsAvailable });
            panel.Children.Add(new TextBlock { Text = Properties.Resources.UpdateWindow_InstalledVersion + " " + currentVersion });
            panel.Children.Add(new TextBlock { Text = Properties.Resources.UpdateWindow_AvailableVersion + " " + newVersion });
            var install = new Button { Content = Properties.Resources.UpdateWindow_DownloadAndInstallUpdateNow, IsDefault = true, Margin = new Thickness(0, 12, 0, 0) };
            install.Click += (s, e) => DialogResult = true;
            panel.Children.Add(install);
            Content = panel;
        }
    }
}
