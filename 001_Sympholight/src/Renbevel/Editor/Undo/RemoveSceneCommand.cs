/*
 * Removes a scene from its scene model and rebuilds it on undo from the position, layout index,
 * target group, name and content ID recorded at execution. The scene's content is given an extra
 * reference and then released through a nested ReleaseDesignTimeObjectCommand. Undo runs that
 * command's UnExecute, repoints scene effects at the restored content, recreates the scene in its
 * group and reinserts it at its old index. Undo needs the target group to still exist in the
 * layout at the saved index, which CoreCanUnExecute checks the same way.
 */
using Renbevel.Editor.Arrangement;
using RenbevelCore.Arrangement;
using RenbevelCore.ContentModel;
using RenbevelCore.Effects.Model;
using SympholightCore.ShowManagement.Persistence.SceneModel;
using System;
using System.Linq;
using Renbevel.Undo;
using Renbevel.Undo.ContentModel;
using RenbevelCore.Workflow.Model;

namespace Renbevel.Editor.Undo
{
    /// <summary>
    /// Command for removing an existing scene from a scene model.
    /// </summary>
    public sealed class RemoveSceneCommand : AbstractCommand
    {
        private readonly DesignTimeContent m_ContentStorage;
        private readonly IShowDocument m_ActiveDocument;
        private readonly LayoutModel m_LayoutModel;
        /// <summary>
        /// Built once in the constructor and reused, so execute and undo both go through the same
        /// release command for the scene's content ID.
        /// </summary>
        private readonly ReleaseDesignTimeObjectCommand m_ReleaseContentCommand;
        private readonly Guid m_SceneContentId;
        private DesignTimeContentObject m_SceneContentToEdit;
        private Scene m_SceneToRemove;
        private PersistentScene m_SavedScene;
        private int m_SceneIndex;
        private bool m_SceneIsActive;
        /// <summary>
        /// Stays -1 until the first execution records the layout that holds the scene's target
        /// group.
        /// </summary>
        private int m_LayoutIndex = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal RemoveSceneCommand(DesignTimeContent designTimeContent, RuntimeContent runtimeContent, IShowDocument activeDocument, LayoutModel layoutModel, Scene sceneToRemove, CommandManager.FocusDelegate focus) : base(focus)
        {
            m_ContentStorage = designTimeContent;
            m_ActiveDocument = activeDocument;
            m_LayoutModel = layoutModel;
            m_SceneToRemove = sceneToRemove;
            m_SceneContentId = sceneToRemove.ContentScene.ID;
            m_ReleaseContentCommand = new ReleaseDesignTimeObjectCommand(designTimeContent, runtimeContent, m_SceneContentId, focus, null);
        }

        /// <summary>
        /// Removes a scene.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Index, layout position and active state are captured before the delete. For example,
            // removing the third scene stores 2, and InsertScene later puts it back at 2.
            m_SceneIndex = m_SceneToRemove.Model.Scenes.IndexOf(m_SceneToRemove);
            m_LayoutIndex = m_LayoutModel.Layouts.IndexOf(m_SceneToRemove.TargetGroup.Layout);
            m_SceneIsActive = m_ActiveDocument.AssociatedScene == m_SceneToRemove;
            m_SceneToRemove.ContentScene.AddReference();  // needed while saving in undo stack
            m_ReleaseContentCommand.Execute();
            // Null when the scene edits its own content scene; otherwise the separate edit object
            // is kept so undo can resume it through StartEdit.
            m_SceneContentToEdit = m_SceneToRemove.ContentSceneToEdit == m_SceneToRemove.ContentScene ? null : m_SceneToRemove.ContentSceneToEdit;
            m_SavedScene = new PersistentScene {
                Name = m_SceneToRemove.Name,
                Group = m_SceneToRemove.TargetGroup.ID,
                Content = m_SceneToRemove.ContentScene.ID
            };

            m_SceneToRemove.DeleteScene(true);
        }

        /// <summary>
        /// Restores a scene.
        /// </summary>
        protected override void UnExecuteCore()
        {            
            // The layout is taken by the index saved at execution, and the group is matched by ID
            // within it; if no group matches, undo returns without restoring anything.
            var layout = m_LayoutModel.Layouts[m_LayoutIndex];
            LayoutGroup group = null;
            for (var i = 0; i < layout.Groups.Count; i++) {
                if (m_SavedScene.Group.Equals(layout.Groups[i].ID)) {
                    group = layout.Groups[i];
                    break;
                }
            }
            if (group == null) {
                return;
            }

            // restore the content scene (do not allocate it and take care of references)
            m_ReleaseContentCommand.UnExecute();
            // Looked up after the release command's undo, so content is the instance now held in
            // storage.
            var content = m_ContentStorage.Find(m_SceneContentId);

            // find all scene effects in the file and update their scene property
            var ses = m_ContentStorage.GetElementsByClass(SceneEffect.Class);
            // Every scene effect whose scene property has the removed content's ID is set to the
            // storage instance; the match is by ID, not by object.
            for (var i = 0; i < ses.Count; i++) {
                var prop = (DesignTimeProperty<DesignTimeContentObject>)ses[i].FindPropertyByIdentifier(SceneEffect.PropertyNameScene);
                var propVal = prop.Value;
                if (propVal != null && propVal.ID.Equals(m_SceneContentId)) {
                    prop.Value = content;
                }
            }

            m_SceneToRemove = m_SceneToRemove.Model.CreateScene(group, content, null);
            content.Release();  // manually release the scene because CreateScene has created a reference linking the scene entry to the scene

            // CreateScene can yield null; then nothing is edited or inserted, and if the scene was
            // active, the document's scene is set to null.
            if (m_SceneToRemove != null) {
                if (m_SceneContentToEdit != null) {
                    m_SceneToRemove.StartEdit(m_SceneContentToEdit);
                }
                // Reinserted at the saved index so the scene order matches the state before
                // removal.
                m_SceneToRemove.Model.InsertScene(m_SceneIndex, m_SceneToRemove);
            }

            if (m_SceneIsActive) {
                m_ActiveDocument.AssociatedScene = m_SceneToRemove;
            }
        }

        /// <summary>
        /// Determines whether this command can be undone.
        /// </summary>
        /// <returns>True if this command can be undone. Otherwise false</returns>
        protected override bool CoreCanUnExecute()
        {
            var layout = m_LayoutModel.Layouts[m_LayoutIndex];   // m_LayoutIndex > -1 because m_SceneToRemove != null
            LayoutGroup group = null;
            // Same group search as in UnExecuteCore, so undo is offered only when that method
            // would find the group.
            for (var i = 0; i < layout.Groups.Count; i++) {
                if (m_SavedScene.Group.Equals(layout.Groups[i].ID)) {
                    group = layout.Groups[i];
                    break;
                }
            }
            return group != null;
        }
    }
}
