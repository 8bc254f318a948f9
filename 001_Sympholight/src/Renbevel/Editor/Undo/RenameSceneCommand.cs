/*
 * Renames a scene and restores its previous name on undo. The constructor records the old name and
 * the content ID. Both directions search the scene model for the scene whose content ID matches
 * and set its name, so they act on whatever scene object currently holds that content.
 */
using Renbevel.Editor.Arrangement;
using Renbevel.Undo;
using RenbevelCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.SceneModel;

namespace Renbevel.Editor.Undo
{
    /// <summary>
    /// Renames a scene.
    /// </summary>
    public class RenameSceneCommand : AbstractCommand
    {
        private readonly SceneModel m_SceneModel;
        private readonly PersistentScene m_OldScene;
        private readonly string m_NewName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RenameSceneCommand(Scene scene, string newName) : base(AppUtils.FocusContent) {
            m_SceneModel = scene.Model;
            m_OldScene = new PersistentScene {
                Name = scene.Name,
                Group = scene.TargetGroup.ID,
                Content = scene.ContentScene.ID
            };
            m_NewName = newName;
        }

        /// <summary>
        /// Applies the new name to the scene.
        /// </summary>
        protected override void ExecuteCore() {
            // get a valid scene reference
            for (var i = 0; i < m_SceneModel.Scenes.Count; i++) {
                // Only the first match is renamed; if no scene has the content ID, nothing
                // changes.
                var sc = m_SceneModel.Scenes[i];
                if (sc.ContentScene.ID == m_OldScene.Content) {
                    sc.Name = m_NewName;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Restores the old name of the scene.
        /// </summary>
        protected override void UnExecuteCore() {
            for (var i = 0; i < m_SceneModel.Scenes.Count; i++) {
                // Same search as ExecuteCore, so undo reaches the scene even if it was recreated
                // with the same content in between.
                var sc = m_SceneModel.Scenes[i];
                if (sc.ContentScene.ID == m_OldScene.Content) {
                    sc.Name = m_OldScene.Name;
                    break;
                }
            }
        }
    }
}
