/*
 * RemoveSceneCommand deletes a scene and can rebuild it on undo, while RenameSceneCommand swaps a
 * scene's name and back. Both find their scene again by content scene ID, not by object reference.
 * Removal records the scene's list position, layout, target group and active state. It then runs
 * an embedded ReleaseDesignTimeObjectCommand and deletes the scene. Undo reverses the release,
 * points scene effects back at the restored content, recreates the scene at its old position and
 * reselects it if it was active.
 */
using System;
using SympholightCore.Arrangement;

using Sympholight.Commands;

using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands.Content;
using SympholightCore.ShowManagement.Persistence.SceneModel;
using Torverex.Content.Model.Scenes;

namespace Sympholight.Commands.Scenes
{
    public sealed class RemoveSceneCommand : AbstractCommand
    {
        /// <summary>
        /// Owner of the removed content scene; undo looks the restored object up here by ID.
        /// </summary>
        readonly DesignTimeContent _content;

        readonly Sympholight.ContentTab.Scenes.SceneModelManager _sceneEditor;
        readonly LayoutModel _layoutModel;
        /// <summary>
        /// Created once in the constructor and executed or undone together with this command, so
        /// its own undo state survives across redo cycles.
        /// </summary>
        readonly Sympholight.Commands.Content.ReleaseDesignTimeObjectCommand _releaseCommand;

        readonly Guid _contentSceneId;
        readonly Guid _persistentCloneId;

        PersistentScene _removedScene;
        /// <summary>
        /// Position in the scene list, used to reinsert the recreated scene where it was.
        /// </summary>
        Int32 _sceneIndex;
        Guid _layoutId;
        Boolean _wasActiveScene;

        internal RemoveSceneCommand(RuntimeContent runtimeContent, Sympholight.ContentTab.Scenes.SceneModelManager sceneEditor, LayoutModel layoutModel, Scene sceneToRemove, CommandManager.FocusDelegate focusContent)
            : base(focusContent)
        {
            this._content = sceneToRemove.ContentScene.Owner;

            this._sceneEditor = sceneEditor;
            this._layoutModel = layoutModel;

            this._contentSceneId = sceneToRemove.ContentScene.ID;
            this._persistentCloneId = sceneToRemove.PersistentCloneId;

            this._releaseCommand = new Content.ReleaseDesignTimeObjectCommand(this._content,
                                                                  runtimeContent,
                                                                  this._contentSceneId,
                                                                  focusContent,
                                                                  null);
        }

        protected override void ExecuteCore()
        {
            var sceneToRemove = this._sceneEditor.Model.GetScene(this._contentSceneId);
            // State is captured on every execution, not in the constructor, so a redo records the
            // scene as it is at that moment.
            this._sceneIndex = sceneToRemove.Model.Scenes.IndexOf(sceneToRemove);
            this._layoutId = sceneToRemove.TargetGroup.Layout.ID;
            this._wasActiveScene = this._sceneEditor.CurrentScene == sceneToRemove;
            // This extra reference is handed back by the Release call in UnExecuteCore once the
            // scene has been recreated.
            sceneToRemove.ContentScene.AddReference();
            this._releaseCommand.Execute();
            // Undo reads only Group back from this snapshot, to find the target group inside the
            // saved layout.
            this._removedScene = new PersistentScene { Name = sceneToRemove.Name, Group = sceneToRemove.TargetGroup.ID, Content = sceneToRemove.ContentScene.ID };
            sceneToRemove.DeleteScene(true);
        }

        protected override void UnExecuteCore()
        {
            var layout = this._layoutModel.GetLayout(this._layoutId);
            LayoutGroup targetGroup = null;
            for (Int32 k = 0; k < layout.Groups.Count; ++k)
            {
                if (this._removedScene.Group.Equals(layout.Groups[k].ID))
                {
                    targetGroup = layout.Groups[k];
                    break;
                }
            }
            // If the group no longer exists, undo does nothing; CoreCanUnExecute performs the same
            // lookup, plus a null-layout check, so callers can learn this in advance.
            if (targetGroup == null)
                return;

            // Step 1: Restore deleted content
            this._releaseCommand.UnExecute();

            var contentSceneToRestore = this._content.Find(this._contentSceneId);

            // Step 2: Restore references to deleted content
            // They are removed when deleting the old content scene.
            var effectScenes = this._content.GetElementsByClass(SceneEffect.Class);
            for (Int32 k = 0; k < effectScenes.Count; ++k)
            {
                // Assumes each scene effect's scene property is a
                // DesignTimeProperty<DesignTimeContentObject>.
                var scenePropertySetting = (DesignTimeProperty<DesignTimeContentObject>)effectScenes[k].FindPropertyByIdentifier(SceneEffect.PropertyNameScene);
                var referencedScene = scenePropertySetting.Value;
                if (referencedScene != null)
                {
                    // Only effects whose value still carries the removed scene's ID are repointed
                    // to the restored instance; other references are left alone.
                    if (referencedScene.ID.Equals(this._contentSceneId))
                    {
                        scenePropertySetting.Value = contentSceneToRestore;
                    }
                }
            }

            // Step 3: Restore scene in scene manager
            var createdScene = this._sceneEditor.Model.CreateScene(targetGroup, contentSceneToRestore, this._persistentCloneId, null);
            // Balances the AddReference taken in ExecuteCore.
            contentSceneToRestore.Release();

            // Step 4: Restore scene in shared data model
            createdScene?.Model.InsertScene(this._sceneIndex, createdScene);

            // Step 5: Set active scene if necessary
            if (this._wasActiveScene)
            {
                // Restores the selection only if the removed scene was the current one when it was
                // removed.
                this._sceneEditor.CurrentScene = createdScene;
            }
        }

        protected override Boolean CoreCanUnExecute()
        {
            var layout = this._layoutModel.GetLayout(this._layoutId);
            if (layout == null)
                return false;
            LayoutGroup targetGroup = null;
            for (Int32 k = 0; k < layout.Groups.Count; ++k)
            {
                if (this._removedScene.Group.Equals(layout.Groups[k].ID))
                {
                    targetGroup = layout.Groups[k];
                    break;
                }
            }
            return targetGroup != null;
        }
    }

    /// <summary>
    /// Finds its scene by content ID on each call, so it still works on a Scene object that was
    /// recreated for the same content, for example by undoing a removal.
    /// </summary>
    public class RenameSceneCommand : AbstractCommand
    {
        readonly SceneModel _sceneModel;
        readonly String _newName;
        readonly PersistentScene _originalScene;

        public RenameSceneCommand(Scene scene, String newName)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            this._sceneModel = scene.Model;
            this._originalScene = new PersistentScene { Name = scene.Name, Group = scene.TargetGroup.ID, Content = scene.ContentScene.ID };
            this._newName = newName;
        }

        protected override void ExecuteCore()
        {
            for (Int32 k = 0; k < this._sceneModel.Scenes.Count; ++k)
            {
                var scene = this._sceneModel.Scenes[k];
                // The first match wins; if no scene matches, the command silently does nothing.
                if (scene.ContentScene.ID == this._originalScene.Content)
                {
                    scene.Name = this._newName;
                    return;
                }
            }
        }
        protected override void UnExecuteCore()
        {
            for (Int32 k = 0; k < this._sceneModel.Scenes.Count; ++k)
            {
                var scene = this._sceneModel.Scenes[k];
                if (scene.ContentScene.ID == this._originalScene.Content)
                {
                    // Restores the name captured in the constructor, not the name at the time of
                    // execution.
                    scene.Name = this._originalScene.Name;
                    return;
                }
            }
        }
    }
}
