namespace SympholightCore.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Torverex.Contracts.Providers;
    using Torverex.Contracts.Workflow;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Wraps a workflow model to expose it to persistence, scripting, and other model consumers.
    /// </summary>
    public class WorkflowRuntimeModelProvider : IWorkflowRuntimeModelProvider
    {
        /// <summary>
        /// The model
        /// </summary>
        private readonly IRuntimeWorkflowModelInternal implementation;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowRuntimeModelProvider"/> class.
        /// </summary>
        /// <param name="runtimeWorkflowModel">The model.</param>
        public WorkflowRuntimeModelProvider(IRuntimeWorkflowModelInternal runtimeWorkflowModel)
        {
            // A null model is rejected here so that later members can use the wrapped model
            // without checking for null.
            if (runtimeWorkflowModel == null)
            {
                throw new ArgumentNullException("runtimeWorkflowModel");
            }

            this.implementation = runtimeWorkflowModel;
        }

        /// <summary>
        /// Gets the model's blocks.
        /// </summary>
        public IEnumerable<IRuntimeBlock> Blocks
        {
            // Cast is lazy, so a block that does not implement IRuntimeBlock throws
            // InvalidCastException only when the sequence is enumerated, not when this property is
            // read.
            get { return this.implementation.Blocks.Cast<IRuntimeBlock>(); }
        }

        /// <summary>
        /// Attempts to find the block in this model matching the specified ID.
        /// </summary>
        /// <param name="blockId">The block identifier.</param>
        /// <returns>The block matching the specified ID, if found; otherwise, <c>null</c>.</returns>
        public IRuntimeBlock FindBlock(Guid blockId)
        {
            // Guid.Empty is treated as a caller error and throws, rather than returning null like
            // an id that is simply not found.
            if (blockId == Guid.Empty)
            {
                throw new ArgumentException("Value must be non-empty.", "blockId");
            }

            // This is a linear scan that returns the first block whose id matches, so its cost
            // grows with the model size.
            foreach (IRuntimeBlockInternal internalBlock in this.implementation.Blocks)
            {
                if (internalBlock.Id == blockId)
                {
                    // If the matching block does not implement IRuntimeBlock, the "as" cast
                    // returns null, which looks the same as a block that was not found.
                    return internalBlock as IRuntimeBlock;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets all the blocks of the specified type within the runtime model.
        /// </summary>
        /// <param name="type">The block type.</param>
        /// <returns>All blocks with a matching type</returns>
        public IEnumerable<IRuntimeBlock> GetBlocksByType(WorkflowBlockType type)
        {
            IList<IRuntimeBlock> outputList = new List<IRuntimeBlock>();
            // Only block types that have an internal mapping can match. Any other type returns an
            // empty list, never null.
            var internalType = GetInternalBlockType(type);
            if (internalType == null)
            {
                return outputList;
            }

            foreach (IRuntimeBlockInternal block in this.implementation.Blocks)
            {
                // Types are compared with ==, so a block matches only when its Type is the same
                // IBlockType object that the mapping returns.
                if (block.Type == internalType)
                {
                    var runtimeBlock = block as IRuntimeBlock;
                    if (runtimeBlock != null)
                    {
                        outputList.Add(runtimeBlock);
                    }
                }
            }

            return outputList;
        }

        private static IBlockType GetInternalBlockType(WorkflowBlockType type)
        {
            // FetchContent is the only mapped value. Each new WorkflowBlockType needs its own
            // branch here, or it will always give an empty result.
            if (type == WorkflowBlockType.FetchContent)
            {
                return A.ConstantBlockDescriptors.Definition;
            }
            return null;
        }
    }
}
