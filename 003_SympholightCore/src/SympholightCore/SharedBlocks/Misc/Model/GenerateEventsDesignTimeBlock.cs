/*
 * Turns the input-count property of a generate-events block into a matching number of bool
 * interchangeable inputs, and turns the output-prefix flag into the output port's prefix. The
 * constructor builds the inputs from the stored count, and later property changes either resize
 * them or update the prefix.
 */
using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class GenerateEventsDesignTimeBlock : DesignTimeBlock
    {
        public GenerateEventsDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
            : base(model, GenerateEventsBlockType.Type, x, y, blockId, parentId, scheduleModes, ownerId)
        {
            int inputCount = (int)GetPropertyValue<long, long>(GenerateEventsBlockType.InputCountProperty);
            UpdateInputs(inputCount);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == GenerateEventsBlockType.InputCountProperty)
            {
                int count = (int)GetPropertyValue<long, long>(GenerateEventsBlockType.InputCountProperty);

                // A count below 2 is stored back as 2, and the inputs are resized only when the
                // stored count is 2 or more.
                if (count < 2)
                {
                    SetPropertyValue(GenerateEventsBlockType.InputCountProperty, 2L);
                }
                else
                {
                    UpdateInputs(count);
                }
            }
            else if (property.Descriptor == GenerateEventsBlockType.OutputPrefixProperty)
            {
                bool usePrefix = (bool)property.Value;
                // The flag switches the output port between a fixed prefix text and an empty
                // prefix; the value is read from the changed property itself.
                GetPort(GenerateEventsBlockType.OutputPort).Prefix = usePrefix ? EHC.H(104802) : string.Empty;
            }
        }

        private void UpdateInputs(int count)
        {
            if (count < 0)
                count = 0;

            List<IDesignTimeInterchangeableInput> inputs = new List<IDesignTimeInterchangeableInput>(InterchangeableInputs);

            if (inputs.Count >= count)
            {
                // Inputs are removed from the end: with 5 inputs and a count of 3, the two inputs
                // starting at index 3 are removed, keeping the first three.
                RemoveInterchangeableInputs(count, (inputs.Count - count));
            }
            else
            {
                List<InterchangeableInputDescriptor> descriptors = new List<InterchangeableInputDescriptor>();

                for (int i = inputs.Count; i < count; i++)
                {
                    // Each new input pairs a bool port with a bool property defaulting to false
                    // and starts in port form; growing from 2 to 4 adds inputs at indexes 2 and 3.
                    descriptors.Add(new InterchangeableInputDescriptor(new BoolPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), PortDirection.In, AllowedPortModes.Both),
                        new BoolBlockPropertyDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(25569)),
                        InterchangeableInputType.Port));
                }

                AddInterchangeableInputs(CreateDesignTimeInterchangableInputs(descriptors));
            }
        }
    }
}
