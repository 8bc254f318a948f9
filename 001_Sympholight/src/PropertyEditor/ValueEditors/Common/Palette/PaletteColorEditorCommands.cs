using System.Windows.Input;

namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// Contains commands that are editing <see cref="PaletteColorEditor"/> instances.
    /// </summary>
    public class PaletteColorEditorCommands
    {
        /// <summary>
        /// Commands are created once per process; the first argument is the localized text shown
        /// for the command, the second its name.
        /// </summary>
        static PaletteColorEditorCommands()
        {
            DeleteColor = new RoutedUICommand(Strings.DeleteColorToolTip, "DeleteColor", typeof(PaletteColorEditorCommands));
            // SaveColor is shown with the text for a new colour, as it stores the current colour
            // as a library entry.
            SaveColor = new RoutedUICommand(Strings.NewColor, "SaveColor", typeof(PaletteColorEditorCommands));
            // StartRenameColor and StopRenameColor are meant as a pair: one opens name editing,
            // the other commits the new name.
            StartRenameColor = new RoutedUICommand(Strings.EditColorToolTip, "StartRenameColor", typeof(PaletteColorEditorCommands));
            StopRenameColor = new RoutedUICommand(Strings.SaveColorNameToolTip, "StopRenameColor", typeof(PaletteColorEditorCommands));
        }

        /// <summary>
        /// Deletes this color from the library
        /// </summary>
        public static RoutedUICommand DeleteColor { get; }

        /// <summary>
        /// Stores this color to the library.
        /// </summary>
        public static RoutedUICommand SaveColor { get; }

        /// <summary>
        /// Edit this color in the library.
        /// </summary>
        public static RoutedUICommand StartRenameColor { get; }

        /// <summary>
        /// Store the new name of this color after it has been edited.
        /// </summary>
        public static RoutedUICommand StopRenameColor { get; }
    }
}
