/*
 * Defines the routed UI commands of the GUI editor and registers them with CommandRegistry,
 * together with five built-in WPF application commands. All the work happens in the static
 * constructor. It first creates each command with its localized text, its property name and this
 * class as owner. It then passes every command to CommandRegistry.RegisterCommand along with two
 * resource strings and a localized description. Because a static constructor runs once, on first
 * access to any member of the class, PreventDelayLoading lets callers force that access before
 * anything looks up these commands in the registry.
 */
using System.Windows.Input;
using Sympholight.KeyboardShortcutManager;
using Resources = Sympholight.Properties.GuiEditorResources;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// Holds one read-only static RoutedUICommand per editor action. Every binding, menu item or
    /// gesture that refers to a command shares the same instance, so WPF routes it to whichever
    /// element has a CommandBinding for that exact object.
    /// </summary>
    public static class GuiEditorCommands
    {
        /// <summary>
        /// Runs exactly once per application domain, triggered by the first access to a static
        /// property or to PreventDelayLoading. It both creates the commands and registers them, so
        /// nothing reaches CommandRegistry until the class is touched.
        /// </summary>
        static GuiEditorCommands()
        {
            // The three arguments are the display text from the localized resources, the command
            // name from nameof so it always matches the property, and the owner type. The get-only
            // properties can only be assigned here. They must be assigned before the registration
            // calls below, which would otherwise pass null for the custom commands.
            GuiEditorAlignLeft = new RoutedUICommand(Resources.GuiEditorAlignLeft_Text, nameof(GuiEditorAlignLeft), typeof(GuiEditorCommands));
            GuiEditorAlignHorizontalCenter = new RoutedUICommand(Resources.GuiEditorAlignHorizontalCenter_Text, nameof(GuiEditorAlignHorizontalCenter), typeof(GuiEditorCommands));
            GuiEditorAlignRight = new RoutedUICommand(Resources.GuiEditorAlignRight_Text, nameof(GuiEditorAlignRight), typeof(GuiEditorCommands));
            GuiEditorAlignTop = new RoutedUICommand(Resources.GuiEditorAlignTop_Text, nameof(GuiEditorAlignTop), typeof(GuiEditorCommands));
            GuiEditorAlignVerticalCenter = new RoutedUICommand(Resources.GuiEditorAlignVerticalCenter_Text, nameof(GuiEditorAlignVerticalCenter), typeof(GuiEditorCommands));
            GuiEditorAlignBottom = new RoutedUICommand(Resources.GuiEditorAlignBottom_Text, nameof(GuiEditorAlignBottom), typeof(GuiEditorCommands));
            GuiEditorSpaceHorizontally = new RoutedUICommand(Resources.GuiEditorSpaceHorizontally_Text, nameof(GuiEditorSpaceHorizontally), typeof(GuiEditorCommands));
            GuiEditorSpaceVertically = new RoutedUICommand(Resources.GuiEditorSpaceVertically_Text, nameof(GuiEditorSpaceVertically), typeof(GuiEditorCommands));
            GuiEditorDistributeLeft = new RoutedUICommand(Resources.GuiEditorDistributeLeft_Text, nameof(GuiEditorDistributeLeft), typeof(GuiEditorCommands));
            GuiEditorDistributeHorizontalCenter = new RoutedUICommand(Resources.GuiEditorDistributeHorizontalCenter_Text, nameof(GuiEditorDistributeHorizontalCenter), typeof(GuiEditorCommands));
            GuiEditorDistributeRight = new RoutedUICommand(Resources.GuiEditorDistributeRight_Text, nameof(GuiEditorDistributeRight), typeof(GuiEditorCommands));
            GuiEditorDistributeTop = new RoutedUICommand(Resources.GuiEditorDistributeTop_Text, nameof(GuiEditorDistributeTop), typeof(GuiEditorCommands));
            GuiEditorDistributeVerticalCenter = new RoutedUICommand(Resources.GuiEditorDistributeVerticalCenter_Text, nameof(GuiEditorDistributeVerticalCenter), typeof(GuiEditorCommands));
            GuiEditorDistributeBottom = new RoutedUICommand(Resources.GuiEditorDistributeBottom_Text, nameof(GuiEditorDistributeBottom), typeof(GuiEditorCommands));
            // From here on the nameof values are shorter property names without the GuiEditor
            // prefix, so these commands have Name values such as BringToFront. The resource keys
            // for their text still carry the prefix, e.g. GuiEditorBringToFront_Text.
            BringToFront = new RoutedUICommand(Resources.GuiEditorBringToFront_Text, nameof(BringToFront), typeof(GuiEditorCommands));
            BringForward = new RoutedUICommand(Resources.GuiEditorBringForward_Text, nameof(BringForward), typeof(GuiEditorCommands));
            SendBackward = new RoutedUICommand(Resources.GuiEditorSendBackward_Text, nameof(SendBackward), typeof(GuiEditorCommands));
            SendToBack = new RoutedUICommand(Resources.GuiEditorSendToBack_Text, nameof(SendToBack), typeof(GuiEditorCommands));
            RunInBrowser = new RoutedUICommand(Resources.GuiEditorRunInBrowser_Text, nameof(RunInBrowser), typeof(GuiEditorCommands));
            ViewerMode = new RoutedUICommand(Resources.GuiEditorViewerMode_Text, nameof(ViewerMode), typeof(GuiEditorCommands));
            CreateTabPage = new RoutedUICommand(Resources.GuiEditorCreateTabPage_Text, nameof(CreateTabPage), typeof(GuiEditorCommands));
            CreateThemeTabPage = new RoutedUICommand(Resources.GuiEditorCreateThemeTabPage_Text, nameof(CreateThemeTabPage), typeof(GuiEditorCommands));
            ApplyThemeCurrentPage = new RoutedUICommand(Resources.GuiEditorApplyThemeCurrentPage_Text, nameof(ApplyThemeCurrentPage), typeof(GuiEditorCommands));
            ApplyThemeSelectedControls = new RoutedUICommand(Resources.GuiEditorApplyThemeSelectedControls_Text, nameof(ApplyThemeSelectedControls), typeof(GuiEditorCommands));
            ApplyThemeAllPages = new RoutedUICommand(Resources.GuiEditorApplyThemeAllPages_Text, nameof(ApplyThemeAllPages), typeof(GuiEditorCommands));

            // The first five registrations pass WPF's shared ApplicationCommands instances instead
            // of a command created above. The registry entry therefore refers to the same object
            // that standard controls and bindings use. Each call passes two resource strings, then
            // the command, then its description.
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.Delete,
                ApplicationCommands.Delete,
                Resources.GuiEditor_Delete_Description);
            // Undo, Redo, Copy and Paste take Resources.Control as their first string, where
            // Delete and the editor's own commands take Resources.GuiEditor. Their second string
            // is a single-letter resource.
            CommandRegistry.RegisterCommand(
                Resources.Control,
                Resources.Z,
                ApplicationCommands.Undo,
                Resources.GuiEditor_Undo_Description);
            CommandRegistry.RegisterCommand(
                Resources.Control,
                Resources.Y,
                ApplicationCommands.Redo,
                Resources.GuiEditor_Redo_Description);
            CommandRegistry.RegisterCommand(
                Resources.Control,
                Resources.C,
                ApplicationCommands.Copy,
                Resources.GuiEditor_Copy_Description);
            CommandRegistry.RegisterCommand(
                Resources.Control, 
                Resources.V,
                ApplicationCommands.Paste,
                Resources.GuiEditor_Paste_Description);
            // The remaining registrations follow one pattern: Resources.GuiEditor, the resource
            // string named like the command, the command instance, and the matching _Description
            // resource. Adding a command means creating it above, declaring a get-only property
            // and adding a call here with the same four kinds of arguments.
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor, 
                Resources.GuiEditorAlignLeft, 
                GuiEditorAlignLeft,
                Resources.GuiEditor_GuiEditorAlignLeft_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorAlignHorizontalCenter,
                GuiEditorAlignHorizontalCenter,
                Resources.GuiEditor_GuiEditorAlignHorizontalCenter_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorAlignRight,
                GuiEditorAlignRight,
                Resources.GuiEditor_GuiEditorAlignRight_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorAlignTop,
                GuiEditorAlignTop,
                Resources.GuiEditor_GuiEditorAlignTop_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorAlignVerticalCenter,
                GuiEditorAlignVerticalCenter,
                Resources.GuiEditor_GuiEditorAlignVerticalCenter_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorAlignBottom,
                GuiEditorAlignBottom,
                Resources.GuiEditor_GuiEditorAlignBottom_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorSpaceHorizontally,
                GuiEditorSpaceHorizontally,
                Resources.GuiEditor_GuiEditorSpaceHorizontally_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorSpaceVertically,
                GuiEditorSpaceVertically,
                Resources.GuiEditor_GuiEditorSpaceVertically_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeLeft,
                GuiEditorDistributeLeft,
                Resources.GuiEditor_GuiEditorDistributeLeft_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeHorizontalCenter,
                GuiEditorDistributeHorizontalCenter,
                Resources.GuiEditor_GuiEditorDistributeHorizontalCenter_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeRight,
                GuiEditorDistributeRight,
                Resources.GuiEditor_GuiEditorDistributeRight_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeTop,
                GuiEditorDistributeTop,
                Resources.GuiEditor_GuiEditorDistributeTop_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeVerticalCenter,
                GuiEditorDistributeVerticalCenter,
                Resources.GuiEditor_GuiEditorDistributeVerticalCenter_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorDistributeBottom,
                GuiEditorDistributeBottom,
                Resources.GuiEditor_GuiEditorDistributeBottom_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorBringToFront,
                BringToFront,
                Resources.GuiEditor_GuiEditorBringToFront_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorBringForward,
                BringForward,
                Resources.GuiEditor_GuiEditorBringForward_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorSendBackward,
                SendBackward,
                Resources.GuiEditor_GuiEditorSendBackward_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorSendToBack,
                SendToBack,
                Resources.GuiEditor_GuiEditorSendToBack_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorRunInBrowser,
                RunInBrowser,
                Resources.GuiEditor_GuiEditorRunInBrowser_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorViewerMode,
                ViewerMode,
                Resources.GuiEditor_GuiEditorViewerMode_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorCreateTabPage,
                CreateTabPage,
                Resources.GuiEditor_GuiEditorCreateTabPage_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorCreateThemeTabPage,
                CreateThemeTabPage,
                Resources.GuiEditor_GuiEditorCreateThemeTabPage_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorApplyThemeCurrentPage,
                ApplyThemeCurrentPage,
                Resources.GuiEditor_GuiEditorApplyThemeCurrentPage_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorApplyThemeSelectedControls,
                ApplyThemeSelectedControls,
                Resources.GuiEditor_GuiEditorApplyThemeSelectedControls_Description);
            CommandRegistry.RegisterCommand(
                Resources.GuiEditor,
                Resources.GuiEditorApplyThemeAllPages,
                ApplyThemeAllPages,
                Resources.GuiEditor_GuiEditorApplyThemeAllPages_Description);
        }

        /// <summary>
        /// Assigned only in the static constructor and never changed afterwards, so this reference
        /// identifies the same command for the whole lifetime of the application.
        /// </summary>
        public static RoutedUICommand GuiEditorAlignLeft { get; }

        public static RoutedUICommand GuiEditorAlignHorizontalCenter { get; }

        public static RoutedUICommand GuiEditorAlignRight { get; }

        public static RoutedUICommand GuiEditorAlignTop { get; }

        public static RoutedUICommand GuiEditorAlignVerticalCenter { get; }

        public static RoutedUICommand GuiEditorAlignBottom { get; }

        public static RoutedUICommand GuiEditorSpaceHorizontally { get; }

        public static RoutedUICommand GuiEditorSpaceVertically { get; }

        public static RoutedUICommand GuiEditorDistributeLeft { get; }

        public static RoutedUICommand GuiEditorDistributeHorizontalCenter { get; }

        public static RoutedUICommand GuiEditorDistributeRight { get; }

        public static RoutedUICommand GuiEditorDistributeTop { get; }

        public static RoutedUICommand GuiEditorDistributeVerticalCenter { get; }

        public static RoutedUICommand GuiEditorDistributeBottom { get; }

        public static RoutedUICommand BringToFront { get; }

        public static RoutedUICommand BringForward { get; }

        public static RoutedUICommand SendBackward { get; }

        public static RoutedUICommand SendToBack { get; }

        public static RoutedUICommand RunInBrowser { get; }

        /// <summary>
        /// Declared before ViewerMode but constructed and registered after it. Each property is set
        /// independently in the static constructor, so the order of declaration has no effect on
        /// the instances.
        /// </summary>
        public static RoutedUICommand CreateTabPage { get; }

        public static RoutedUICommand ViewerMode { get; }

        public static RoutedUICommand CreateThemeTabPage { get; }

        public static RoutedUICommand ApplyThemeCurrentPage { get; }

        public static RoutedUICommand ApplyThemeSelectedControls { get; }

        public static RoutedUICommand ApplyThemeAllPages { get; }

        /// <summary>
        /// Ensures GuiEditorCommands is loaded
        /// </summary>
        public static int PreventDelayLoading()
        {
            // The returned value carries no meaning. Any call into this static method makes the
            // runtime run the static constructor first, so the commands are created and registered
            // at a point the caller controls rather than on first use of a command.
            return 1;
        }
    }
}
