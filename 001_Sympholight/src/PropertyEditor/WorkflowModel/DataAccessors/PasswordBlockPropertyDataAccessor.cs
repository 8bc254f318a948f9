/*
 * Block-property accessor for password values. Its constructor forwards every argument, including
 * the optional category, converter and display name, to BlockPropertyDataAccessor, and it adds no
 * members, so it differs from the base only by its type.
 */
using Sympholight.Commands;
using SympholightCore.Workflow.Model;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    public class PasswordBlockPropertyDataAccessor : BlockPropertyDataAccessor
    {
        public PasswordBlockPropertyDataAccessor(IDesignTimeBlockProperty targetProperty,
            ICommandManager undoRedoManager, CommandManager.FocusDelegate focus,
            BlockPropertyDisplayNameMode valueDisplayName, string category = null,
            TypeConverter converter = null, string individualDisplayName = null)
            : base(targetProperty, undoRedoManager, focus, valueDisplayName, category, converter, individualDisplayName)
        {
            // 无须额外定义
        }
    }
}
