/*
 * Renames a workflow tab as an undoable command. The tab is found by id in the parent model, or
 * else in the first model in WorkflowModels that has it. The constructor keeps the old name and id
 * in _pTab, ExecuteCore sets the new name and UnExecuteCore writes the old one back, each doing a
 * fresh lookup.
 */
using Sympholight.Common.Utils;
using SympholightCore.Workflow.Model;
using System;
using SympholightCore;
using Torverex.DistributedData;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// タブ名変更コマンド
    /// </summary>
    public class RenameWorkflowTabCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _glm;
        /// <summary>
        /// Id and name before the rename; null when the tab was not found at construction.
        /// </summary>
        private readonly PersistentWorkflowTab _pTab;
        private readonly string _newName;

        public RenameWorkflowTabCommand(IDesignTimeWorkflowModel model, Guid tabId, string newTabName, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._glm = model;
            var tab = this._glm.GetTab(tabId);
            if (tab == null)
            {
                // Sub models are searched only when the parent has no tab with this id, and the
                // first match ends the search.
                foreach (var kvp in this._glm.WorkflowModels)
                {
                    tab = kvp.Value.GetTab(tabId);
                    if (tab != null)
                    {
                        break;
                    }
                }
            }

            if (tab != null)
            {
                this._pTab = new PersistentWorkflowTab()
                {
                    Name = tab.TabName,
                    Id = tab.TabIdentifier
                };
            }
            this._newName = newTabName;
        }

        protected override void ExecuteCore()
        {
            // The tab is looked up again instead of kept from the constructor, so the rename lands
            // on whatever tab object currently has this id.
            var tab = this._glm.GetTab(_pTab.Id);
            if (tab == null)
            {
                foreach (var kvp in this._glm.WorkflowModels)
                {
                    tab = kvp.Value.GetTab(_pTab.Id);
                    if (tab != null)
                    {
                        break;
                    }
                }
            }

            // If no model has the tab any more, nothing changes.
            if (tab != null)
            {
                tab.TabName = _newName;
            }
        }

        protected override void UnExecuteCore()
        {
            var tab = this._glm.GetTab(_pTab.Id);
            if (tab == null)
            {
                foreach (var kvp in this._glm.WorkflowModels)
                {
                    tab = kvp.Value.GetTab(_pTab.Id);
                    if (tab != null)
                    {
                        break;
                    }
                }
            }
            if (tab != null)
            {
                // Restores the name captured at construction, not the name held just before
                // ExecuteCore ran.
                tab.TabName = _pTab.Name;
            }
        }
    }
}
