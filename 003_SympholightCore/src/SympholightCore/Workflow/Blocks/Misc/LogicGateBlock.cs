/*
 * Design-time logic gate block whose boolean inputs are generated from the input count property.
 * The constructor builds them from the stored count. Edits to the count add or remove inputs at
 * the end of the list, and edits to the invert flag change the output port's prefix. Existing
 * inputs are kept, and descriptors are created only for the missing indices.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc
{
    internal sealed class LogicGateBlock : DesignTimeBlock
    {
        public LogicGateBlock(IDesignTimeWorkflowModel parent, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parent, LogicGateBlocks.Type, x, y, outputConnection, parentId, scheduleMode, id)
        {
            // The long property is cast to int. Here the minimum of 2 is not applied, only
            // UpdateInputs' floor of 0.
            var inputCount = (int) GetPropertyValue(LogicGateBlocks.InputCountDescriptor);
            UpdateInputs(inputCount);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == LogicGateBlocks.InputCountDescriptor)
            {
                var inputCount = (int) GetPropertyValue(LogicGateBlocks.InputCountDescriptor);
                // Counts below 2 are written back as 2, and this call ends without changing the
                // inputs.
                if (inputCount < 2)
                {
                    SetPropertyValue(LogicGateBlocks.InputCountDescriptor, 2L);
                    return;
                }

                UpdateInputs(inputCount);
                return;
            }

            if (property.Descriptor == LogicGateBlocks.InvertOutputDescriptor)
            {
                var invert = (bool) property.Value;
                // An inverted output gets the prefix key; otherwise the prefix is cleared to an
                // empty string.
                GetPort(LogicGateBlocks.OutputPortDescriptor).Prefix = invert ? "IDOS_INVERTED_PREFIX" : string.Empty;
            }
        }

        /// <summary>
        /// Brings the block's interchangeable inputs to exactly inputCount, treating a negative
        /// count as 0.
        /// </summary>
        private void UpdateInputs(int inputCount)
        {
            if (inputCount < 0)
            {
                inputCount = 0;
            }

            // Snapshot of the current inputs, so the existing count is fixed before anything is
            // added or removed.
            var existingInputs = new List<IDesignTimeInterchangeableInput>(InterchangeableInputs);
            if (existingInputs.Count >= inputCount)
            {
                // With 5 existing inputs and a count of 3, the call gets 3 and 2, covering the
                // inputs past the first three. Equal counts pass a zero length.
                RemoveInterchangeableInputs(inputCount, existingInputs.Count - inputCount);
                return;
            }

            var descriptors = new List<InterchangeableInputDescriptor>();
            // New indices continue after the existing ones. With 2 inputs and a count of 4,
            // indices 2 and 3 are created, each with a port and a false-by-default boolean
            // property, both named by GenerateInputChar.InputName(index).
            for (var index = existingInputs.Count; index < inputCount; index++)
            {
                descriptors.Add(new InterchangeableInputDescriptor(
                    new BoolPortDescriptor(GenerateInputChar.InputName(index), GenerateInputChar.InputName(index), PortDirection.In, AllowedPortModes.Both, null, 1, 1),
                    new BoolBlockPropertyDescriptor(GenerateInputChar.InputName(index), GenerateInputChar.InputName(index), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_INPUT_DESC", null),
                    InterchangeableInputType.Port));
            }

            // All new inputs are added in one call after the loop.
            AddInterchangeableInputs(CreateDesignTimeInterchangableInputs(descriptors));
        }
    }
}
