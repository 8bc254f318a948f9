using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    // This design time block takes care of keeping track of the interchangeable inputs. The designer looks at those to add/remove ports and
    // properties automatically.
    //
    // This class is responsible for add and removing inputs to the end of the list.

    sealed class GenerateInputCharDesignTimeBlock : DesignTimeBlock
    {
        public GenerateInputCharDesignTimeBlock(IDesignTimeWorkflowModel model, double screenPosX, double screenPosY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
            : base(model, GenerateInputCharBlockType.Type, screenPosX, screenPosY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef)
        {
            // Builds the inputs from the stored count when the block is created. The minimum of 2
            // is only enforced when the property changes, so a stored value below 2 is applied as
            // it stands here.
            int targetInputs = (int)GetPropertyValue<Int64,long>(GenerateInputCharBlockType.NumberOfInputsDescriptor);
            AdjustInputCountBasedOnMessageCount(targetInputs);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == GenerateInputCharBlockType.NumberOfInputsDescriptor)
            {
                // The cast to int truncates values above int.MaxValue.
                int targetInputs = (int)(this.GetPropertyValue<Int64,long>(GenerateInputCharBlockType.NumberOfInputsDescriptor));

                // If we ever receive a number of inputs smaller than what we require, put it up to the minimum size until the UI gets fixed.
                if (targetInputs < 2)
                {
                    // Setting the property raises this handler again with the value 2, so
                    // returning here avoids adjusting twice.
                    SetPropertyValue(GenerateInputCharBlockType.NumberOfInputsDescriptor, 2);
                    return;
                }
                AdjustInputCountBasedOnMessageCount(targetInputs);
            }
            else if (property.Descriptor == GenerateInputCharBlockType.PrefixDescriptor)
            {
                bool prefix = (bool)property.Value;
                // The prefix is stored on the output port only. An empty string means no prefix.
                this.GetPort(GenerateInputCharBlockType.OutStateDescriptor).Prefix = prefix? "C":string.Empty;
            }
        }
        /// <summary>
        /// Only ever adds or removes inputs at the end of the list. Inputs in front of that point
        /// keep their identity, and so keep their values and connections.
        /// </summary>
        private void AdjustInputCountBasedOnMessageCount(int targetInputs)
        {
            if (targetInputs < 0)
            {
                targetInputs = 0;
            }

            // A copy is taken so the count is read before any add or remove changes the live list.
            List<IDesignTimeInterchangeableInput> currentInput = new List<IDesignTimeInterchangeableInput>(InterchangeableInputs);

            // If we have more inputs than we need,remove the last ones.
            if (currentInput.Count >= targetInputs)
            {
                // Removes the tail starting at index targetInputs. For example, 5 current and 3
                // target removes 2 inputs from index 3. When the counts are equal, the count
                // removed is zero.
                RemoveInterchangeableInputs(targetInputs, currentInput.Count - targetInputs);
            }
            // We don't have enough inputs.  Do some magic to insert before we need them.
            else
            {
                List<InterchangeableInputDescriptor> newInputs = new List<InterchangeableInputDescriptor>();

                // Names are taken from the index, so a new input always continues the existing
                // sequence. For example, 2 current and 4 target creates the inputs for indices 2
                // and 3.
                for (int loop = currentInput.Count; loop < targetInputs; loop++)
                {
                    newInputs.Add(new InterchangeableInputDescriptor(
                        new BoolPortDescriptor(GenerateInputChar.InputName(loop), GenerateInputChar.InputName(loop), PortDirection.In, AllowedPortModes.Both),
                        new BoolBlockPropertyDescriptor(GenerateInputChar.InputName(loop), GenerateInputChar.InputName(loop), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The value of the input."),
                        InterchangeableInputType.Port
                        ));
                }
                // All new inputs are added in one call rather than one per loop step.
                AddInterchangeableInputs(CreateDesignTimeInterchangableInputs(newInputs));
            }
        }
    }
}
