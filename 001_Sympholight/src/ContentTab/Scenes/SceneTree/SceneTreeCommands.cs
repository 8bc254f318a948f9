/*
 * Defines the scene-tree create and rename routed commands with localized names and labels, and
 * gives rename a Ctrl+R gesture whose display text comes from ShortcutUtils. The static
 * constructor registers create, the framework Delete command and rename with CommandRegistry under
 * the scenes container menu group, so registration happens the first time the class is used.
 */
using Sympholight.KeyboardShortcutManager;
using System.Windows.Input;
using static Sympholight.ContentTab.Languages;

namespace Sympholight.ContentTab.Scenes.SceneTree;

public static class SceneTreeCommands
{
    public static RoutedUICommand CreateScene { get; } = new(GetMessage("SceneTreeContextMenu_Create", SYMPHOLIGHT_CONTENT_UI), GetMessage("SceneTree_Create_Label", SYMPHOLIGHT_CONTENT_UI), typeof(SceneTreeCommands));

    public static RoutedUICommand RenameScene { get; } = new(GetMessage("SceneTreeContextMenu_Rename", SYMPHOLIGHT_CONTENT_UI), GetMessage("SceneTree_Rename_Label", SYMPHOLIGHT_CONTENT_UI), typeof(SceneTreeCommands), new InputGestureCollection() { new KeyGesture(Key.R, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.R, ModifierKeys.Control)) });

    /// <summary>
    /// Static property initializers run before this body, so CreateScene and RenameScene already
    /// exist when they are passed to the registry.
    /// </summary>
    static SceneTreeCommands()
    {
        CommandRegistry.RegisterCommand(GetMessage("MainMenu_ScenesContainer", SYMPHOLIGHT_CONTENT_UI), GetMessage("SceneTreeContextMenu_Create", SYMPHOLIGHT_CONTENT_UI), CreateScene, GetMessage("SceneTree_Create", SYMPHOLIGHT_CONTENT_UI));
        // Delete reuses ApplicationCommands.Delete and a shared label resource instead of a
        // scene-specific command.
        CommandRegistry.RegisterCommand(GetMessage("MainMenu_ScenesContainer", SYMPHOLIGHT_CONTENT_UI), Torverex.Contracts.Properties.Resources.Delete_Label, ApplicationCommands.Delete, GetMessage("SceneTree_Delete", SYMPHOLIGHT_CONTENT_UI));
        // Rename is registered without the fourth description argument that the other two pass.
        CommandRegistry.RegisterCommand(GetMessage("MainMenu_ScenesContainer", SYMPHOLIGHT_CONTENT_UI), GetMessage("SceneTreeContextMenu_Rename", SYMPHOLIGHT_CONTENT_UI), RenameScene);
    }
}
