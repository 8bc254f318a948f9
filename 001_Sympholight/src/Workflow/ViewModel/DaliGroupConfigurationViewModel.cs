/*
 * Lets the user edit a DALI group block's scene setups on a private copy and then write them back
 * as one undoable change. The constructor copies each setup from the block property into an
 * observable list. UpdateBlock copies that list again and records a property-change command with
 * the undo/redo manager.
 */
using System.Collections.ObjectModel;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Sympholight.Workflow.ViewModel
{
    public class DaliGroupConfigurationViewModel : AbstractModelBase
    {
        private readonly CommandManager _undoRedoManager;
        private readonly DaliGroupDesignTimeBlock _block;
        private readonly CommandManager.FocusDelegate _focus;
        private ObservableCollection<DaliSceneSetup> _daliSceneSetupList;

        public DaliGroupConfigurationViewModel(CommandManager undoRedoManager, CommandManager.FocusDelegate focus,
            IDesignTimeBlock block)
        {
            _undoRedoManager = undoRedoManager;
            // The cast throws InvalidCastException when a block of any other type is passed, so
            // this view model works only with DALI group blocks.
            _block = (DaliGroupDesignTimeBlock) block;
            _focus = focus;
            IDesignTimeBlockProperty<DaliSceneSetupList> propDaliSceneSetups = _block.GetProperty(DaliGroupBlock.DaliSceneSetups);
            // When the property or its value is null, DaliSceneSetupList is left null.
            if (propDaliSceneSetups?.Value != null)
            {
                DaliSceneSetupList = new ObservableCollection<DaliSceneSetup>();
                for (int i = 0; i < propDaliSceneSetups.Value.Count; i++)
                {
                    DaliSceneSetup item = propDaliSceneSetups.Value[i];
                    // Each setup is rebuilt field by field, so edits in the list change the copies
                    // and not the block's own objects until UpdateBlock runs.
                    DaliSceneSetupList.Add(new DaliSceneSetup(item.SceneNo, item.DisplayName, item.Enabled,
                        item.Formula, item.RampGradient, item.ValueControlMode));
                }
            }
        }

        public ObservableCollection<DaliSceneSetup> DaliSceneSetupList
        {
            get => _daliSceneSetupList;
            set => _daliSceneSetupList = value;
        }

        public void UpdateBlock()
        {
            // Nothing is recorded when the block currently has no scene-setup value.
            DaliSceneSetupList daliSceneSetupValue = _block.GetProperty(DaliGroupBlock.DaliSceneSetups)?.Value;
            if (daliSceneSetupValue != null)
            {
                DaliSceneSetupList daliSceneSetupList = new DaliSceneSetupList();
                for (int i = 0; i < DaliSceneSetupList.Count; i++)
                {
                    DaliSceneSetup daliSceneSetup = DaliSceneSetupList[i];
                    // Copying again keeps the list handed to the command separate from the one
                    // still bound to the view.
                    daliSceneSetupList.Add(new DaliSceneSetup(daliSceneSetup.SceneNo, daliSceneSetup.DisplayName,
                        daliSceneSetup.Enabled, daliSceneSetup.Formula, daliSceneSetup.RampGradient,
                        daliSceneSetup.ValueControlMode));
                }

                // Going through the command manager instead of setting the property directly makes
                // the change undoable; the focus delegate travels with the command.
                _undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(_block.Owner, _block.Id,
                    DaliGroupBlock.DaliSceneSetups.Identifier, daliSceneSetupList, _focus));
            }
        }
    }
}
