/*
 * Defines a workflow block type that has one bool output port and two properties: a 64-bit count
 * that defaults to 2 and a bool toggle that defaults to false. It also defines the design-time
 * block and the factory for that type. The static class builds every descriptor once and shares
 * them with the other two classes. The design-time block reads the count when it is constructed
 * and again whenever the count changes, then grows or shrinks a list of interchangeable bool
 * inputs to match. The toggle adds or clears a prefix on the output port.
 */
using Torverex.Content.Workflow;
using Torverex.Content.Workflow.DataTypes;
using Torverex.Content.Workflow.Descriptors;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Connectors;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Engine;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal static class GenerateInputCharStatic
    {
        #region ----- general block descriptions ---------------------------------------------------

        /// <summary>
        /// Assembled in the static constructor from the output port and both property descriptors,
        /// and shared by the design-time block and the factory.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Sets how many interchangeable inputs the design-time block keeps. The default of 2
        /// matches the minimum that OnPropertyChanged enforces.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor ConstantDescriptor;
        /// <summary>
        /// When true, the output port gets a "Char: " prefix; when false, the prefix is cleared.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor EnableOptionsDescriptor;

        // Port
        internal static readonly BoolPortDescriptor OutputPort = new BoolPortDescriptor(SymphonyResources.CharOutputPort,
                                                                                                      SymphonyResources.CharOutputPort,
                                                                                                      PortDirection.Out,
                                                                                                      AllowedPortModes.Both);
        /// <summary>
        /// Static field initializers, including OutputPort, run before this body, so OutputPort is
        /// already set when the port array is built below.
        /// </summary>
        static GenerateInputCharStatic()
        {
            ConstantDescriptor = new Int64BlockPropertyDescriptor(SymphonyResources.Constant,
                                                                  SymphonyResources.ConstantAmountOfOutputs,
                                                                  2,
                                                                  WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                                                  null,
                                                                  null,
                                                                  new IBlockDataType[0]);

            EnableOptionsDescriptor = new BoolBlockPropertyDescriptor(SymphonyResources.UsePrefixOutputs,
                                                                      SymphonyResources.EnableOptionsDescription,
                                                                      false,
                                                                      WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                                                      null,
                                                                      null,
                                                                      new IBlockDataType[0]);

            // Only the output port is declared here. The bool inputs are added per instance as
            // interchangeable inputs.
            var blockPortDescriptors = new IPortDescriptor[] { OutputPort };
            var blockPropertyDescriptors = new BlockPropertyDescriptor[] { ConstantDescriptor, EnableOptionsDescriptor };
            BlockType = new BlockType(SymphonyResources.CharGenerator,
                                      SymphonyResources.GenerateCharDescription,
                                      true,
                                      blockPortDescriptors,
                                      blockPropertyDescriptors);
        }
        #endregion
    }

    internal sealed class GenerateInputCharDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Reads the stored count right away, so a block that is created or loaded starts with the
        /// matching number of inputs.
        /// </summary>
        public GenerateInputCharDesignTimeBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid blockId, Guid assemblyId, WorkflowScheduleModes scheduleMode, Guid scheduleInstanceId)
            : base(owner, GenerateInputCharStatic.BlockType, x, y, blockId, assemblyId, scheduleMode, scheduleInstanceId, 80)
        {
            // The stored long is narrowed to int before it is used as a count.
            var designTimeResultOutputs = (int)GetPropertyValue<long, long>(GenerateInputCharStatic.ConstantDescriptor);
            UpdateInterchangeableInputsAmount(designTimeResultOutputs);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == GenerateInputCharStatic.ConstantDescriptor)
            {
                var desiredAmountOfDesignTimeOutputs = (int)GetPropertyValue<long, long>(GenerateInputCharStatic.ConstantDescriptor);

                // Values below 2 are written back as 2, and the input list is not resized in this
                // pass. For example, entering 1 stores 2 and leaves the current inputs as they
                // are.
                if (desiredAmountOfDesignTimeOutputs < 2)
                {
                    SetPropertyValue<long, long>(GenerateInputCharStatic.ConstantDescriptor, 2);
                }
                else
                {
                    UpdateInterchangeableInputsAmount(desiredAmountOfDesignTimeOutputs);
                }
            }
            else if (property.Descriptor == GenerateInputCharStatic.EnableOptionsDescriptor)
            {
                // The property value is unboxed directly as bool.
                bool enableOptions = (bool)property.Value;

                // updates (output) port prefixes
                GetPort(GenerateInputCharStatic.OutputPort).Prefix = enableOptions ? "Char: " : string.Empty;
            }
        }

        /// <summary>
        /// Makes the number of interchangeable inputs equal to desiredAmount, after clamping
        /// negative values to 0. When there are too many, it removes the tail starting at index
        /// desiredAmount. When there are too few, it appends new inputs for the missing indexes.
        /// For example, going from 5 to 2 calls RemoveInterchangeableInputs(2, 3), and going from 3
        /// to 5 adds inputs for indexes 3 and 4.
        /// </summary>
        private void UpdateInterchangeableInputsAmount(int desiredAmount)
        {
            if (desiredAmount < 0)
            {
                desiredAmount = 0;
            }

            // Works on a copy, so the count taken here does not change while inputs are being
            // removed or added.
            var currentInterchangeableInputs = new List<IDesignTimeInterchangeableInput>(InterchangeableInputs);
            if (currentInterchangeableInputs.Count >= desiredAmount)
            {
                // When the counts are equal, this removes zero entries.
                RemoveInterchangeableInputs(desiredAmount, currentInterchangeableInputs.Count - desiredAmount);
            }
            else
            {
                var interchangeableInputDescriptors = new List<InterchangeableInputDescriptor>();

                for (int i = currentInterchangeableInputs.Count; i < desiredAmount; i++)
                {
                    // Each new entry pairs a bool input port with a bool property. Both are named
                    // by GenerateInputChar.InputName(i), and the entry is marked as port-based.
                    interchangeableInputDescriptors.Add(new InterchangeableInputDescriptor(
                        new BoolPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), PortDirection.In, AllowedPortModes.Both),
                        new BoolBlockPropertyDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, GenerateInputChar.InputName(i), null, new IBlockDataType[0]),
                        InterchangeableInputType.Port)
                    );
                }

                // All missing inputs are added in one call instead of one at a time.
                AddInterchangeableInputs(CreateDesignTimeInterchangableInputs(interchangeableInputDescriptors));
            }
        }
    }

    /// <summary>
    /// Creates GenerateInputChar design-time blocks, using the shared block type and a fixed
    /// hierarchy element.
    /// </summary>
    internal sealed class GenerateInputCharDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement _hierarchyElement =
            new HierarchyElement(SymphonyResources.CharGenerator, SymphonyResources.GenerateCharDescription, 60, 2, string.Empty, SymphonyResources.Misc, true, true, false);

        /// <summary>
        /// The single shared factory; the constructor is private.
        /// </summary>
        public static GenerateInputCharDesignTimeBlockFactory Instance = new GenerateInputCharDesignTimeBlockFactory();

        private GenerateInputCharDesignTimeBlockFactory()
             : base(GenerateInputCharStatic.BlockType, _hierarchyElement)
        { }

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The nameSpace argument is not used. Every call returns a new block at the given position
        /// with the given ids.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string nameSpace, double x, double y, Guid blockId, Guid assemblyId, WorkflowScheduleModes scheduleMode, Guid scheduleInstanceId)
        {
            return new GenerateInputCharDesignTimeBlock(owner, x, y, blockId, assemblyId, scheduleMode, scheduleInstanceId);
        }
    }
}
