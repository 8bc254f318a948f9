using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.SumSubtractElements
{
    /// <summary>
    /// The half of the sum/subtract runtime block that was in no file: its constructor, and the
    /// names under which SumSubtractElementsRuntimeBlock.cs reads the workflow's long and double data types.
    /// </summary>
    internal sealed partial class SumSubtractElementsRuntimeBlock
    {
        public SumSubtractElementsRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, object blockDescriptorInstance, WorkflowScheduleModes scheduleMode, Guid scheduleModeGroupId)
            : base(owner, notifier, SumSubtractElements.Descriptor, blockId, blockDescriptorInstance, scheduleMode, scheduleModeGroupId)
        {
            operationsProp = (RuntimeBlockProperty<string>)GetProperty(SumSubtractElements.OperationsProperty);
            operationsCount = operationsProp.Value.Length;
            InitializeOperationsList();
            InitializeType();
        }

        private static class BlockPropertyLongType
        {
            public static readonly IBlockDataType SingletonInstance = A.Int64BlockDataType.Instance;
        }

        private static class BlockPropertyDoubleType
        {
            public static readonly IBlockDataType SingletonInstance = SympholightCore.Content.Workflow.DoubleDataType.Instance;
        }
    }
}
