/*
 * Defines the application's routed UI commands as static properties. The static constructor builds
 * each command with its text, name, owner type and an optional keyboard gesture, then registers
 * the script-related commands under the "script" category in CommandRegistry. Because registration
 * runs only in the static constructor, it happens the first time any member of the class is
 * touched, and calling PreventDelayLoading forces that at a chosen moment. The cut, copy and paste
 * commands get gestures but are not registered, while WPF's built-in Find and Replace commands are
 * registered alongside the custom ones.
 */
namespace MelleVio
{
    using System.Windows.Input;
    using Sympholight.KeyboardShortcutManager;

    public static class UiCommands
    {
        static UiCommands()
        {
            // Each KeyGesture gets a display string that ShortcutUtils.GenerateDisplayString
            // builds from the same key and modifiers, so the shortcut text shown to the user
            // matches the gesture that actually fires.
            NewScript = new RoutedUICommand(
               "New Script",
               "NewScript",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.N, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.N, ModifierKeys.Control)) }));
            // The command name here is the same text as the label, space included, so code that
            // looks this command up by name must use that exact form.
            ImportScript = new RoutedUICommand(
               "Import Script",
               "Import Script",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.I, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.I, ModifierKeys.Control)) }));

            // Open and Delete have no keyboard gesture of their own and are reached through
            // whatever controls bind to them.
            OpenScript = new RoutedUICommand(
                "Open Script",
                "OpenScript",
                typeof(UiCommands));

            DeleteScript = new RoutedUICommand(
                "Delete",
                "DeleteScript",
                typeof(UiCommands));

            // Compile uses Ctrl+F5 and compile-and-save uses Ctrl+Alt+F5, so the Alt modifier
            // alone tells the two gestures apart.
            CompileScript = new RoutedUICommand(
               "Compile Script",
               "CompileScript",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.F5, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.F5, ModifierKeys.Control)) }));
            CompileAndSaveScript = new RoutedUICommand(
               "Compile and Save Script",
               "CompileAndSaveScript",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.F5, ModifierKeys.Control | ModifierKeys.Alt, ShortcutUtils.GenerateDisplayString(Key.F5, ModifierKeys.Control | ModifierKeys.Alt)) }));
            // Export takes Ctrl+S, the usual save shortcut, rather than a separate save command.
            ExportScript = new RoutedUICommand(
               "Export Script",
               "ExportScript",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.S, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.S, ModifierKeys.Control)) }));

            // OemPlus and OemMinus are the plus and minus keys on the main keyboard, not the
            // numeric keypad keys.
            IncreaseFont = new RoutedUICommand(
               "Increase Font Size",
               "IncreaseFont",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.OemPlus, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.OemPlus, ModifierKeys.Control)) }));
            DecreaseFont = new RoutedUICommand(
               "Decrease Font Size",
               "DecreaseFont",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.OemMinus, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.OemMinus, ModifierKeys.Control)) }));

            // These reuse the standard clipboard shortcuts as gestures of custom commands instead
            // of ApplicationCommands.Cut, Copy and Paste.
            CutCode = new RoutedUICommand(
               "Cut",
               "CutCode",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.X, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.X, ModifierKeys.Control)) }));
            CopyCode = new RoutedUICommand(
               "Copy",
               "CopyCode",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.C, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.C, ModifierKeys.Control)) }));
            PasteCode = new RoutedUICommand(
               "Paste",
               "PasteCode",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.V, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.V, ModifierKeys.Control)) }));

            // CloseWindow is bound to Escape with no modifier, and unlike the others it gets no
            // generated display string.
            CloseWindow = new RoutedUICommand(
               "Close Window",
               "CloseWindow",
               typeof(UiCommands),
               new InputGestureCollection(new[] { new KeyGesture(Key.Escape) }));

            // Each registration puts the command in the "script" category with a label and a
            // description. The labels repeat the command texts given above.
            CommandRegistry.RegisterCommand("script", "New Script", NewScript, "Create new script");
            CommandRegistry.RegisterCommand("script", "Import Script", ImportScript, "Import a new script from DLL file");
            CommandRegistry.RegisterCommand("script", "Open Script", OpenScript, "Open script file");
            CommandRegistry.RegisterCommand("script", "Delete", DeleteScript, "Delete the selected script");
            CommandRegistry.RegisterCommand("script", "Compile Script", CompileScript, "Compile script code in memory only");
            CommandRegistry.RegisterCommand("script", "Compile and Save Script", CompileAndSaveScript, "Compile script code in memory and save it to the file");
            CommandRegistry.RegisterCommand("script", "Export Script", ExportScript, "Export script code into file");
            // Find and Replace are WPF's ApplicationCommands, registered here so that they appear
            // in the same category as the custom commands.
            CommandRegistry.RegisterCommand("script", "Find", ApplicationCommands.Find, "Find string within the code.");
            CommandRegistry.RegisterCommand("script", "Replace", ApplicationCommands.Replace, "Replace string within the code.");
            CommandRegistry.RegisterCommand("script", "Increase Font Size", IncreaseFont, "Make the code editor font bigger");
            CommandRegistry.RegisterCommand("script", "Decrease Font Size", DecreaseFont, "Make the code editor font smaller");
            CommandRegistry.RegisterCommand("script", "Close Window", CloseWindow, "Close the currently open window");
        }

        /// <summary>
        /// These get-only auto-properties can be assigned only in the static constructor, so each
        /// command instance stays fixed once the class is loaded.
        /// </summary>
        public static RoutedUICommand NewScript { get; }

        public static RoutedUICommand ImportScript { get; }

        public static RoutedUICommand OpenScript { get; }

        public static RoutedUICommand DeleteScript { get; }

        public static RoutedUICommand CompileScript { get; }

        public static RoutedUICommand CompileAndSaveScript { get; }

        public static RoutedUICommand ExportScript { get; }

        public static RoutedUICommand IncreaseFont { get; }

        public static RoutedUICommand DecreaseFont { get; }

        public static RoutedUICommand CutCode { get; }

        public static RoutedUICommand CopyCode { get; }

        public static RoutedUICommand PasteCode { get; }

        public static RoutedUICommand CloseWindow { get; }

        /// <summary>
        /// Statement added to force this class to be loaded and therefore activate all its <see cref="CommandRegistry.RegisterCommand"/>.
        /// </summary>
        public static int PreventDelayLoading()
        {
            // The return value has no meaning. Calling the method is what runs the static
            // constructor if it has not run yet.
            return 0;
        }
    }
}
