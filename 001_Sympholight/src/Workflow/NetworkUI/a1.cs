using System;
using System.Collections.Generic;
using Torverex.Base.Collections;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Sympholight.Workflow.View;
using A;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Maps each block type to the window type of its settings dialog. Several block types share
    /// one window type.
    /// </summary>
    public static class WorkflowConfigurationDialogMapping
    {
        private static readonly Dictionary<IBlockType, System.Type> BlockDialogTypes;

        static WorkflowConfigurationDialogMapping()
        {
            // Dictionary.Add throws on a duplicate key, so registering a block type twice makes
            // this static constructor fail and the whole class unusable.
            BlockDialogTypes = new Dictionary<IBlockType, System.Type>();
            // Misc
            BlockDialogTypes.Add(AstronomicTriggerBlock.Type, typeof(AstronomicConditionConfigurationWindow));
            BlockDialogTypes.Add(AstronomicConditionBlock.Type, typeof(AstronomicConditionConfigurationWindow));
            BlockDialogTypes.Add(TimeTriggerBlock.Type, typeof(TimeConfigurationWindow));
            BlockDialogTypes.Add(TimeConditionBlock.Type, typeof(TimeConfigurationWindow));

            // Dali
            BlockDialogTypes.Add(DaliGroupBlock.Type, typeof(DaliGroupConfigurationWindow));

            // Endpoints
            BlockDialogTypes.Add(GlassTouchT6RBlock.Type, typeof(DialogConfigurationT6R));
            BlockDialogTypes.Add(GlassTouchT6Block.Type, typeof(DialogConfigurationT6));
            BlockDialogTypes.Add(GlassTouchT12Block.Type, typeof(DialogConfigurationT12));
            BlockDialogTypes.Add(GlassTouchInfraredBlock.Type, typeof(GlassTouchInfraredConfigurationWindow));

            // Misc
            BlockDialogTypes.Add(MultiDelayBlock.Type, typeof(MultiDelayBlockConfigurationWindow));
            BlockDialogTypes.Add(SwitchCaseBlock.Type, typeof(SwitchCaseConfigurationWindow));
            BlockDialogTypes.Add(HumanCentricLightingBlock.Type, typeof(HumanCentricLightingBlockConfigurationWindow));
            BlockDialogTypes.Add(NetworkSenderBlock.Type, typeof(NetworkTransferConfigurationWindow));
            BlockDialogTypes.Add(NetworkReceiverBlock.Type, typeof(NetworkTransferConfigurationWindow));

            // Modbus
            BlockDialogTypes.Add(ModbusDeviceBlock.Type, typeof(ModbusDeviceConfigurationWindow));

            BlockDialogTypes.Add(MqttSenderBlock.Type, typeof(MqttSendBlockConfigurationWindow));
            BlockDialogTypes.Add(MqttReceiverBlock.Type, typeof(MqttReceiveBlockConfigurationWindow));
        }

        /// <summary>
        /// Returns null for block types without a registered dialog, and callers must handle that
        /// case.
        /// </summary>
        public static System.Type GetBlockConfigurationDialog(IBlockType type)
        {
            Type dictValue;
            if (!BlockDialogTypes.TryGetValue(type, out dictValue))
            {
                return null;
            }
            return dictValue;
        }
    }

    /// <summary>
    /// Holds the selected blocks, connections and signal flags. A large enough update to one kind
    /// clears the other two, so only one kind is selected at a time.
    /// </summary>
    public sealed class WorkflowSelectionManager
    {
        private readonly ObservableRangeCollection<IDesignTimeBlock> selectedBlocks;
        private readonly ObservableRangeCollection<IDesignTimeConnection> selectedConnections;
        private readonly ObservableRangeCollection<ViewModel.SignalFlagViewModel> selectedSignalFlags;

        public WorkflowSelectionManager()
        {
            DoFocus = OF.IQ(17514) != 0;
            selectedBlocks = new ObservableRangeCollection<IDesignTimeBlock>();
            selectedConnections = new ObservableRangeCollection<IDesignTimeConnection>();
            selectedSignalFlags = new ObservableRangeCollection<ViewModel.SignalFlagViewModel>();
        }

        public bool DoFocus;

        /// <summary>
        /// Exposed as ObservableCollection so bindings see changes. Editing it directly skips the
        /// rule that clears the other kinds.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IDesignTimeBlock> Selection
        {
            get
            {
                return selectedBlocks;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IDesignTimeConnection> SelectionConnections
        {
            get
            {
                return selectedConnections;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ViewModel.SignalFlagViewModel> SelectionSignalFlags
        {
            get
            {
                return selectedSignalFlags;
            }
        }

        /// <summary>
        /// Empties all three selections in turn through the same update methods.
        /// </summary>
        public void Clear()
        {
            UpdateSelection(new List<IDesignTimeBlock>());
            UpdateSelectionConnection(new List<IDesignTimeConnection>());
            UpdateSelectionSignalFlags(new List<ViewModel.SignalFlagViewModel>());
        }

        public void UpdateSelection(IList<IDesignTimeBlock> newSelectionList)
        {
            // The other kinds are cleared only when the new list's count exceeds the OF.IQ
            // threshold, and before the blocks are replaced. A null list throws here.
            if (newSelectionList.Count > OF.IQ(17478))
            {
                // This guard skips ReplaceRange, and so its change notification, when the count
                // does not exceed the threshold.
                if (selectedConnections.Count > OF.IQ(17482))
                {
                    selectedConnections.ReplaceRange(new List<IDesignTimeConnection>());
                }
                if (selectedSignalFlags.Count > OF.IQ(17486))
                {
                    selectedSignalFlags.ReplaceRange(new List<ViewModel.SignalFlagViewModel>());
                }
            }
            selectedBlocks.ReplaceRange(newSelectionList);
        }

        /// <summary>
        /// Same rule as UpdateSelection, with connections as the kind being set.
        /// </summary>
        public void UpdateSelectionConnection(IList<IDesignTimeConnection> newSelectionList)
        {
            if (newSelectionList.Count > OF.IQ(17490))
            {
                if (selectedBlocks.Count > OF.IQ(17494))
                {
                    selectedBlocks.ReplaceRange(new List<IDesignTimeBlock>());
                }
                if (selectedSignalFlags.Count > OF.IQ(17498))
                {
                    selectedSignalFlags.ReplaceRange(new List<ViewModel.SignalFlagViewModel>());
                }
            }
            selectedConnections.ReplaceRange(newSelectionList);
        }

        /// <summary>
        /// Same rule as UpdateSelection, with signal flags as the kind being set.
        /// </summary>
        public void UpdateSelectionSignalFlags(IList<ViewModel.SignalFlagViewModel> newSelectionList)
        {
            if (newSelectionList.Count > OF.IQ(17502))
            {
                if (selectedBlocks.Count > OF.IQ(17506))
                {
                    selectedBlocks.ReplaceRange(new List<IDesignTimeBlock>());
                }
                if (selectedConnections.Count > OF.IQ(17510))
                {
                    selectedConnections.ReplaceRange(new List<IDesignTimeConnection>());
                }
            }
            selectedSignalFlags.ReplaceRange(newSelectionList);
        }
    }
}
