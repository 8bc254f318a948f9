/*
 * Defines four static routed UI commands for an intensity palette editor, each created once and
 * shared, so markup and handlers can refer to the same command instance.
 */
using System.Windows.Input;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
    public class IntensityPaletteEditorCommands
    {
        /// <summary>
        /// Display text and command name both equal the property name, with this class as owner.
        /// </summary>
        public static RoutedUICommand DeleteIntensity { get; } = new RoutedUICommand(nameof(DeleteIntensity), "DeleteIntensity", typeof(IntensityPaletteEditorCommands));
        public static RoutedUICommand SaveIntensity { get; } = new RoutedUICommand(nameof(SaveIntensity), "SaveIntensity", typeof(IntensityPaletteEditorCommands));
        public static RoutedUICommand StartRenameIntensity { get; } = new RoutedUICommand(nameof(StartRenameIntensity), "StartRenameIntensity", typeof(IntensityPaletteEditorCommands));
        public static RoutedUICommand StopRenameIntensity { get; } = new RoutedUICommand(nameof(StopRenameIntensity), "StopRenameIntensity", typeof(IntensityPaletteEditorCommands));
    }    
}
