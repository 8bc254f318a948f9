/*
 * Defines the project setup tree's routed UI commands as shared static instances and records them
 * in the keyboard shortcut registry under one group name. The static constructor first builds
 * every command with its display text, name and owner type, then passes them to CommandRegistry
 * together with the built-in ApplicationCommands.Delete. Because all of this runs in the static
 * constructor, creation and registration happen once, on the first access to any member of the
 * class. Callers reach the commands only through getter-only properties that return the readonly
 * fields set here.
 */
using System.Windows.Input;
using Sympholight.KeyboardShortcutManager;

namespace Sympholight.SetupTab.ProjectSetupTree
{
    /// <summary>
    /// A static class keeps one instance per command for the whole application, which matters
    /// because WPF matches a CommandBinding to a routed command by instance, so every binding and
    /// menu item that names a property here must refer to the same object.
    /// </summary>
    public static class UiCommands
    {
        /// <summary>
        /// C# runs this constructor exactly once, before the first read of any static member, so
        /// the first use of any command property triggers both creation and registration of all of
        /// them.
        /// </summary>
        static UiCommands()
        {
            // Rename is the only command given an input gesture here: F2 with no modifiers. The
            // third KeyGesture argument is the text shown for the shortcut, taken from
            // ShortcutUtils.GenerateDisplayString rather than the default key name.
            renameItem = new RoutedUICommand("Rename", "RenameItem", typeof(UiCommands),
                new InputGestureCollection { new KeyGesture(Key.F2, ModifierKeys.None, ShortcutUtils.GenerateDisplayString(Key.F2, ModifierKeys.None)) } );

            // The RoutedUICommand arguments are display text, command name and owner type. This
            // and the commands below get no gesture, so they fire only when something explicitly
            // invokes them.
            expandItem = new RoutedUICommand("Expand/Contract Project Tree item", "ExpandItem", typeof(UiCommands));

            create2DLayout = new RoutedUICommand("Create 2D layout", "Create2DLayout", typeof(UiCommands));
            create3DLayout = new RoutedUICommand("Create 3D layout", "Create3DLayout", typeof(UiCommands));
            // These two commands are created and exposed through properties, but they do not
            // appear in the registration list below.
            addFixturesToGroup = new RoutedUICommand("Add fixtures to group", "AddFixturesToGroup", typeof(UiCommands));
            mergeGroups = new RoutedUICommand("Merge groups", "MergeGroups", typeof(UiCommands));
            createDmxUniverse = new RoutedUICommand("Add DMX Universe", "CreateDmxUniverse", typeof(UiCommands));
            createDaliLine = new RoutedUICommand("Add DALI Line", "CreateDaliLine", typeof(UiCommands));
            toggleIdentifyDevices = new RoutedUICommand("Identify devices (show LED indicator colors)", "ToggleIdentifyDevices", typeof(UiCommands));
            toggleLinkInterfaces = new RoutedUICommand("Link DMX interfaces", "ToggleLinkInterfaces", typeof(UiCommands));
            toggleAutomaticNodeReplacementMode = new RoutedUICommand("Automatic node replacement mode", "ToggleAutomaticNodeReplacementMode", typeof(UiCommands));

            scanForDevices = new RoutedUICommand("Scan for devices", "ScanForDevices", typeof(UiCommands));

            openCooperationConfiguration = new RoutedUICommand("Cooperation configuration", "OpenCooperationConfiguration", typeof(UiCommands));
            toggleHighlightConnectionButton = new RoutedUICommand("Highlight unconnected Nodes", "ToggleHighlightConnectionButton", typeof(UiCommands));

            leftAlignGroup = new RoutedUICommand("Left-align fixtures", "LeftAlignGroup", typeof(UiCommands));
            rightAlignGroup = new RoutedUICommand("Right-align fixtures", "RightAlignGroup", typeof(UiCommands));
            topAlignGroup = new RoutedUICommand("Top-align fixtures", "TopAlignGroup", typeof(UiCommands));
            bottomAlignGroup = new RoutedUICommand("Bottom-align fixtures", "BottomAlignGroup", typeof(UiCommands));
            horizontalCenterAlignGroup = new RoutedUICommand("Horizontally center-align fixtures", "HorizontalCenterAlignGroup", typeof(UiCommands));
            verticalCenterAlignGroup = new RoutedUICommand("Vertically center-align fixtures", "VerticalCenterAlignGroup", typeof(UiCommands));

            // Registration has to come after all assignments above: each property just returns its
            // field, so registering earlier would pass null. Each call uses nameof(UiCommands) as
            // the group and the property name as the key, so renaming a property also changes its
            // registry key.
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(Create2DLayout), Create2DLayout, "Creates a new 2D layouts");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(Create3DLayout), Create3DLayout, "Creates a new 3D layout");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(CreateDmxUniverse), CreateDmxUniverse, "Create a new DMX Universe node");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(CreateDaliLine), CreateDaliLine, "Create a new DALI Line node");
            // The built-in WPF Delete command is registered under this group with the key
            // "Delete", so it is listed alongside this class's own commands without a separate
            // command being declared for it.
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ApplicationCommands.Delete), ApplicationCommands.Delete, "Deletes the selected item");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ToggleIdentifyDevices), ToggleIdentifyDevices, "Toggle identification indicator on devices");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ToggleLinkInterfaces), ToggleLinkInterfaces, "Toggle the interface linking");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ToggleHighlightConnectionButton), ToggleHighlightConnectionButton, "Toggle highlight connection buttons");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ToggleAutomaticNodeReplacementMode), ToggleAutomaticNodeReplacementMode, "Toggle the automatic node replacement mode");
            // These four registrations use the overload without a description argument, unlike the
            // calls around them.
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(RenameItem), RenameItem);
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ExpandItem), ExpandItem);
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(ScanForDevices), ScanForDevices);
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(OpenCooperationConfiguration), OpenCooperationConfiguration);
            // The six alignment commands are registered with descriptions that tell the user how
            // the fixtures in the selected group will be arranged.
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(LeftAlignGroup), LeftAlignGroup, "Arrange the fixtures in this group so that they are left-aligned.");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(RightAlignGroup), RightAlignGroup, "Arrange the fixtures in this group so that they are right-aligned.");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(TopAlignGroup), TopAlignGroup, "Arrange the fixtures in this group so that they are top-aligned.");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(BottomAlignGroup), BottomAlignGroup, "Arrange the fixtures in this group so that they are bottom-aligned.");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(HorizontalCenterAlignGroup), HorizontalCenterAlignGroup, "Arrange the fixtures in this group so that the lighting levels are balanced on the left and right.");
            CommandRegistry.RegisterCommand(nameof(UiCommands), nameof(VerticalCenterAlignGroup), VerticalCenterAlignGroup, "Arrange the fixtures in this group so that the lighting levels are balanced on the top and bottom.");
        }

        /// <summary>
        /// Each field is assigned only in the static constructor; readonly stops the instances
        /// already handed to CommandRegistry from being replaced afterwards.
        /// </summary>
        private static readonly RoutedUICommand create2DLayout;
        private static readonly RoutedUICommand create3DLayout;
        private static readonly RoutedUICommand createDmxUniverse;
        private static readonly RoutedUICommand createDaliLine;
        private static readonly RoutedUICommand toggleIdentifyDevices;
        private static readonly RoutedUICommand toggleLinkInterfaces;
        private static readonly RoutedUICommand toggleAutomaticNodeReplacementMode;
        private static readonly RoutedUICommand renameItem;
        private static readonly RoutedUICommand expandItem;
        private static readonly RoutedUICommand scanForDevices;
        private static readonly RoutedUICommand addFixturesToGroup;
        private static readonly RoutedUICommand mergeGroups;
        private static readonly RoutedUICommand openCooperationConfiguration;
        private static readonly RoutedUICommand toggleHighlightConnectionButton;
        private static readonly RoutedUICommand leftAlignGroup;
        private static readonly RoutedUICommand rightAlignGroup;
        private static readonly RoutedUICommand topAlignGroup;
        private static readonly RoutedUICommand bottomAlignGroup;
        private static readonly RoutedUICommand horizontalCenterAlignGroup;
        private static readonly RoutedUICommand verticalCenterAlignGroup;

        /// <summary>
        /// Expression-bodied getter with no setter: it returns the field set in the static
        /// constructor, so every read yields the same instance that was registered.
        /// </summary>
        public static RoutedUICommand Create2DLayout => create2DLayout;

        public static RoutedUICommand Create3DLayout => create3DLayout;

        public static RoutedUICommand CreateDmxUniverse => createDmxUniverse;

        public static RoutedUICommand CreateDaliLine => createDaliLine;

        public static RoutedUICommand ToggleIdentifyDevices => toggleIdentifyDevices;

        public static RoutedUICommand ToggleLinkInterfaces => toggleLinkInterfaces;

        public static RoutedUICommand ToggleAutomaticNodeReplacementMode => toggleAutomaticNodeReplacementMode;

        public static RoutedUICommand RenameItem => renameItem;

        public static RoutedUICommand ExpandItem => expandItem;

        public static RoutedUICommand ScanForDevices => scanForDevices;

        public static RoutedUICommand AddFixturesToGroup => addFixturesToGroup;

        public static RoutedUICommand MergeGroups => mergeGroups;

        public static RoutedUICommand OpenCooperationConfiguration => openCooperationConfiguration;

        public static RoutedUICommand ToggleHighlightConnectionButton => toggleHighlightConnectionButton;

        public static RoutedUICommand LeftAlignGroup => leftAlignGroup;

        public static RoutedUICommand RightAlignGroup => rightAlignGroup;

        public static RoutedUICommand TopAlignGroup => topAlignGroup;

        public static RoutedUICommand BottomAlignGroup => bottomAlignGroup;

        public static RoutedUICommand HorizontalCenterAlignGroup => horizontalCenterAlignGroup;

        public static RoutedUICommand VerticalCenterAlignGroup => verticalCenterAlignGroup;
    }
}
