/*
 * Changes the block selection in the workflow designer and can restore the selection that was
 * active when the command was built. The constructor stores the ids to be selected. It also stores
 * the id and show tab of each block currently selected in the selection manager. Each method
 * resolves ids to blocks, preferring the model registered for the relevant template and falling
 * back to the main model. It then hands the blocks to UpdateSelection with a chosen focus setting.
 */
using System;
using System.Collections.Generic;
using Sympholight.Workflow.NetworkUI;
using SympholightCore.Workflow.Model;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Command to update the workflow selection.
    /// </summary>
    internal sealed class WorkflowSelectionCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly WorkflowSelectionManager _selectionManager;
        /// <summary>
        /// These are the ids selected by ExecuteCore, copied from the list passed to the
        /// constructor.
        /// </summary>
        private readonly Guid[] _previousSelection;
        /// <summary>
        /// Ids of the blocks selected when the command was built, index-aligned with the show tabs
        /// in _previousTemplates.
        /// </summary>
        private readonly Guid[] _guids;
        private readonly Guid _previousTemplate;
        private readonly Guid[] _previousTemplates;
        private readonly bool _focus;
        /// <summary>
        /// DoFocus value found before ExecuteCore changed it; UnExecuteCore restores it.
        /// </summary>
        private bool _lastFocusSelectedBlock;

        public WorkflowSelectionCommand(Guid currentTemplate, IDesignTimeWorkflowModel model, IList<Guid> selectedBlocks, WorkflowSelectionManager selectionManager, bool focus)
            : base(A.RibbonTabSwitcher.FocusWorkflowDesigner)
        {
            _previousTemplates = new Guid[selectionManager.Selection.Count];
            _previousTemplate = currentTemplate;
            _model = model;
            _focus = focus;

            _previousSelection = new Guid[selectedBlocks.Count];
            for (int i = 0; i < selectedBlocks.Count; i++)
            {
                _previousSelection[i] = selectedBlocks[i];
            }

            _selectionManager = selectionManager;

            _guids = new Guid[selectionManager.Selection.Count];
            int j = 0;
            // Null entries are skipped without advancing j, so their trailing array slots keep
            // Guid.Empty.
            foreach (IDesignTimeBlock selectedBlock in selectionManager.Selection)
            {
                if (selectedBlock != null)
                {
                    _previousTemplates[j] = selectedBlock.ShowTab;
                    _guids[j++] = selectedBlock.Id;
                }
            }

            
        }

        protected override void ExecuteCore()
        {
            IDesignTimeBlock[] selectedBlocks = new IDesignTimeBlock[_previousSelection.Length];

            // All new ids are resolved in one model: the one registered for the template current
            // at construction, or the main model if none is registered.
            IDesignTimeWorkflowModel previousModel = _model.FindRegisteredModel(_previousTemplate);
            if (previousModel != null)
            {
                for (int i = 0; i < _previousSelection.Length; i++)
                {
                    selectedBlocks[i] = previousModel.FindBlockByBlockId(_previousSelection[i]);
                }
            }
            else
            {
                for (int i = 0; i < _previousSelection.Length; i++)
                {
                    selectedBlocks[i] = _model.FindBlockByBlockId(_previousSelection[i]);
                }
            }

            _lastFocusSelectedBlock = _selectionManager.DoFocus;
            _selectionManager.DoFocus = _focus;
            _selectionManager.UpdateSelection(selectedBlocks);
        }

        protected override void UnExecuteCore()
        {
            IDesignTimeBlock[] selectedBlocks = new IDesignTimeBlock[_guids.Length];
            for (int i = 0; i < _guids.Length; i++)
            {
                // Each old id is resolved in the model registered for the show tab its block had
                // at construction, so blocks from several templates can be restored.
                IDesignTimeWorkflowModel previousModel = _model.FindRegisteredModel(_previousTemplates[i]);
                if (previousModel != null)
                {
                    selectedBlocks[i] = previousModel.FindBlockByBlockId(_guids[i]);
                }
                else
                {
                    selectedBlocks[i] = _model.FindBlockByBlockId(_guids[i]);
                }
            }

            // DoFocus is restored before the selection update, so that update runs with the
            // earlier focus setting.
            _selectionManager.DoFocus = _lastFocusSelectedBlock;
            _selectionManager.UpdateSelection(selectedBlocks);
        }
    }
}
