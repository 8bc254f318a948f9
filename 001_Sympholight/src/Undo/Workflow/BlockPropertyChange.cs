/*
 * Holds a property identifier and a new value for a workflow block property. Execute finds the
 * property on the given block, remembers its current value and writes the new one. Unexecute
 * writes the remembered value back. Both return false and change nothing when the block has no
 * property with that identifier.
 */
using System;
using SympholightCore.Workflow.Model;

namespace Sympholight.Undo.Workflow
{
    public class BlockPropertyChange
    {
        public readonly string Identifier;

        private object valueBackup;
        private Guid valueIdBackup;

        private object currentValueBackup;

        public BlockPropertyChange(string identifier, object value)
        {
            this.Identifier = identifier;
            this.valueBackup = value;
            var designTimeBlockValue = value as DesignTimeBlock;
            if (designTimeBlockValue != null)
            {
                valueIdBackup = designTimeBlockValue.Id;
            }
        }

        public bool Execute(DesignTimeWorkflowModel model, DesignTimeBlock block)
        {
            bool handled = false;
            IDesignTimeBlockProperty p = block.FindPropertyByIdentifier(this.Identifier);

            if (p != null)
            {
                currentValueBackup = p.Value;
                p.Value = valueBackup;
                handled = true;
            }

            return handled;
        }

        public bool Unexecute(DesignTimeWorkflowModel model, DesignTimeBlock block)
        {
            bool handled = false;
            IDesignTimeBlockProperty p = block.FindPropertyByIdentifier(this.Identifier);

            if (p != null)
            {
                p.Value = currentValueBackup;
                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Takes over the other change's target value and ID, so this entry stands for the later
        /// edit of the same property. The remembered previous value is kept.
        /// </summary>
        internal void ReplaceBlockPropertyChange(BlockPropertyChange modifiedChange)
        {
            this.valueBackup = modifiedChange.valueBackup;
            this.valueIdBackup = modifiedChange.valueIdBackup;
        }
    }
}
