using System.Windows.Input;
using Sympholight.KeyboardShortcutManager;

namespace Sympholight.ContentTab.Scenes
{
    public static class SceneEditorCommands
    {
        static SceneEditorCommands()
        {
            // The commands are created before registration, so the registry never receives a null
            // command.
            ResetScene = new RoutedUICommand("Reset Scene", "ResetScene", typeof(SceneEditorCommands));
            SaveScene = new RoutedUICommand("Save Scene", "SaveScene", typeof(SceneEditorCommands));
            ShowColorPicker = new RoutedUICommand("Show Colorpicker", "ShowColorPicker",typeof(SceneEditorCommands));
            ChangeSceneName = new RoutedUICommand("Change Scene Name", "ChangeSceneName", typeof(SceneEditorCommands));
            CreateScene = new RoutedUICommand("Create Scene", "CreateScene", typeof(SceneEditorCommands));
            CopyValues = new RoutedUICommand("Copy Values", "CopyValues", typeof(SceneEditorCommands));
            // Each command is registered in the "MainWindow" scope under its own fixed id string,
            // so registration is identical on every run. The ids must stay distinct from one
            // another.
            CommandRegistry.RegisterCommand("MainWindow", "27D84F51-32FD-48BE-AAFA-B9E46404E63D", ResetScene);
            CommandRegistry.RegisterCommand("MainWindow", "B09A5FF9-1C91-47D9-A27C-3F74E968D040", SaveScene);
            CommandRegistry.RegisterCommand("MainWindow", "846B4921-60BD-4C94-AAD9-F704E1153679",
                ShowColorPicker);
            CommandRegistry.RegisterCommand("MainWindow", "74FEB5C4-9970-4013-B85E-F025750DD5A2",ChangeSceneName);
        }

        #region Public properties
        
        /// <summary>
        /// Revert current scene configuration 
        /// </summary>
        public static RoutedUICommand ResetScene { get; }
        /// <summary>
        /// Save current scene configuration 
        /// </summary>
        public static RoutedUICommand SaveScene { get; }
        /// <summary>
        /// Open the RGB colorpicker
        /// </summary>
        public static RoutedUICommand ShowColorPicker { get; }
        /// <summary>
        /// Open dialog to change scene name
        /// </summary>
        public static RoutedUICommand ChangeSceneName { get; }
        /// <summary>
        /// Create a scene of the devices selected in the layout
        /// </summary>
        public static RoutedUICommand CreateScene { get; }
        /// <summary>
        /// Copy the values of the current scene, for Paste
        /// </summary>
        public static RoutedUICommand CopyValues { get; }
        #endregion
    }
}
