/*
 * Defines three routed UI commands for the controller tree. Each command is built once in the
 * static constructor from a localized display text and a name. Each is also registered under the
 * "Setup" category in the command registry. Because this happens in the static constructor, it
 * runs the first time any of the three properties is read.
 */
using System.Windows.Input;
using Sympholight.KeyboardShortcutManager;
using Sympholight.Properties;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public static class ControllerTreeCommands
    {
        static ControllerTreeCommands()
        {
            ConfigureNetwork = new RoutedUICommand(Resources.ProjectSetupControllers_ConfigureNetwork, "ConfigureNetwork", typeof(ControllerTreeCommands));
            UploadFile = new RoutedUICommand(Resources.ProjectSetupControllers_UploadFile, "UploadFile", typeof(ControllerTreeCommands));
            ModifyDevice = new RoutedUICommand(Resources.ProjectSetupControllers_ModifyDevice, "ModifyDevice", typeof(ControllerTreeCommands));

            // Registration comes after construction so that the registry receives the built
            // command objects and not unassigned null property values.
            CommandRegistry.RegisterCommand("Setup", "ConfigureNetwork", ConfigureNetwork);
            CommandRegistry.RegisterCommand("Setup", "UploadFile", UploadFile);
            CommandRegistry.RegisterCommand("Setup", "ModifyDevice", ModifyDevice);
        }

        public static RoutedUICommand ConfigureNetwork { get; }
        public static RoutedUICommand UploadFile { get; }
        public static RoutedUICommand ModifyDevice { get; }
    }
}
