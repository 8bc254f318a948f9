using System.Windows.Input;

namespace Sympholight.Workflow.View
{
	/// <summary>
	/// Provides the <see cref="ICommand"/> instances used within the <see cref="Sympholight.Workflow.View.AstronomicConditionConfigurationWindow"/> class.
	/// </summary>
	public class AstronomicConditionConfigurationEditorCommands
	{
		/// <summary>
		/// Initializes the static members of the <see cref="AstronomicConditionConfigurationEditorCommands"/> class.
		/// </summary>
		static AstronomicConditionConfigurationEditorCommands()
		{
			// The owner type and name identify each command for routing, so bindings match on the
			// instance, not the text; the first argument is only the display text.
			DeleteLocation = new RoutedUICommand("Delete Location", "DeleteLocation", typeof(AstronomicConditionConfigurationEditorCommands));
			SaveLocation = new RoutedUICommand("Save Location", "SaveLocation", typeof(AstronomicConditionConfigurationEditorCommands));
			// Both rename commands use "StartRename"/"StopRename" as names, which differ from
			// their property names.
			StartRenameLocation = new RoutedUICommand("Start Rename", "StartRename", typeof(AstronomicConditionConfigurationEditorCommands));
			StopRenameLocation = new RoutedUICommand("Stop Rename", "StopRename", typeof(AstronomicConditionConfigurationEditorCommands));
		}

		/// <summary>
		/// Gets the delete location command.
		/// </summary>
		public static RoutedUICommand DeleteLocation { get; }

		/// <summary>
		/// Gets the save location command.
		/// </summary>
		public static RoutedUICommand SaveLocation { get; }

		/// <summary>
		/// Gets the start rename command.
		/// </summary>
		public static RoutedUICommand StartRenameLocation { get; }

		/// <summary>
		/// Gets the stop rename command.
		/// </summary>
		public static RoutedUICommand StopRenameLocation { get; }
	}
}
