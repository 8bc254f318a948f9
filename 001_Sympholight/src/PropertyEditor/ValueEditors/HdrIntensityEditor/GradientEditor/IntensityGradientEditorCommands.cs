/*
 * Defines the routed commands for deleting, saving and renaming a gradient; each is created once
 * per application and carries its menu text, with the character after "&" as the access key.
 */
using System.Windows.Input;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.GradientEditor
{
	public class IntensityGradientEditorCommands
	{
		public static RoutedUICommand DeleteGradient { get; } = new RoutedUICommand("&Delete", "DeleteGradient", typeof(IntensityGradientEditorCommands));
		/// <summary>
		/// Reads a backing field rather than an auto-property; the field is set during type
		/// initialization, before this getter can run.
		/// </summary>
		public static RoutedUICommand SaveGradient => saveGradient;
		public static RoutedUICommand StartRenameGradient { get; } = new RoutedUICommand("&Rename", "StartRenameGradient", typeof(IntensityGradientEditorCommands));
		public static RoutedUICommand StopRenameGradient { get; } = new RoutedUICommand("&Stop renaming", "StopRenameGradient", typeof(IntensityGradientEditorCommands));
		private static readonly RoutedUICommand saveGradient = new RoutedUICommand("&Save", "SaveGradient", typeof(IntensityGradientEditorCommands));
	}
}
