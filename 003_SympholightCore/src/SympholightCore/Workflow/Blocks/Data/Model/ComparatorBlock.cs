using System;

using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataPortContents;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

using static SympholightCore.Workflow.Blocks.Data.Model.Strings;

namespace SympholightCore.Workflow.Blocks.Data.Model
{
    internal static partial class ComparatorBlock
    {
        /// <summary>
        /// The static constructor never assigns this field, so it stays null unless set elsewhere.
        /// </summary>
        public static string BlockIdentifier;
        public static readonly IBlockType Type;
        public static readonly InterchangeableInputDescriptor SecondOperand;
        public static readonly EnumBlockPropertyDescriptor<CompareOperator> Operator;

        static ComparatorBlock()
        {
            var firstResultPort = new BoolPortDescriptor(PortComparatorBlockResult, PortComparatorBlockResultDescription, PortDirection.Out, AllowedPortModes.Active);
            // FirstOperand is declared in another part of this partial class; it starts as a
            // dynamic port whose data type follows the second operand.
            FirstOperand = new DynamicPortDescriptor(PortDataComparatorFirstOperand, PortDataComparatorFirstOperandDescription, PortDirection.In);
            // The second operand can be either a dynamic input port or a double property
            // defaulting to 0; the user switches between the two.
            SecondOperand = new InterchangeableInputDescriptor(
                new DynamicPortDescriptor(PortComparatorBlockSecondOperand, PortComparatorBlockSecondOperandDescription, PortDirection.In),
                new DoubleBlockPropertyDescriptor(PortComparatorBlockSecondOperand, PortComparatorBlockSecondOperandDescription, 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable));
            // The operator defaults to Equals.
            Operator = new EnumBlockPropertyDescriptor<CompareOperator>(PropertyDataComparatorOperator, PropertyDataComparatorOperatorDescription, CompareOperator.Equals, WorkflowPropertyAccess.DesignTimeRuntimeReadable);

            var ports = new IPortDescriptor[] { firstResultPort, FirstOperand };
            var properties = new BlockPropertyDescriptor[] { Operator };
            var interchangeableInputs = new InterchangeableInputDescriptor[] { SecondOperand };

            // The result port does not queue input values, so readers get the latest comparison
            // result instead of a backlog.
            firstResultPort.AddAttributes(new PortInputValuesUnqueuedAttribute());

            // ComparatorBlockType is used instead of BlockType so the interchangeable second
            // operand can be passed in.
            Type = new ComparatorBlockType(ComparatorDisplayName, ComparatorDescription, true, ports, properties, interchangeableInputs);
        }
    }

    /// <summary>
    /// A design-time block representing a ComparatorBlockType element.
    /// </summary>
    internal sealed class ComparatorDesignTimeBlock : DesignTimeOperatorBlock
    {
        /// <summary>Creates an instance of <see cref="ComparatorBlock"/>.</summary>
        /// <param name="model">The AutomationWorkflowModel that this new block belongs to.</param>
        /// <param name="manufacturedType">The ComparatorBlockType that this instance is an implementation of.</param>
        /// <param name="petLeft">The distance from the left edge of its view in the model.</param>
        /// <param name="petTop">The distance from the top edge of its view in the model.</param>
        /// <param name="parentInstanceId">The WorkflowModelID of the WorkflowModel that this instance is contained in.</param>
        /// <param name="parentTypeId">The ID of the Workflow that this instance is contained in.</param>
        /// <param name="scheduleMode">The ScheduleMode of this instance when it is executing in a Workflow.</param>
        /// <param name="id">The ID for the new instance. If not set, the constructor will create its own ID for this instance.</param>
        public ComparatorDesignTimeBlock(IDesignTimeWorkflowModel model,
            IBlockType manufacturedType,
            double petLeft,
            double petTop,
            Guid parentInstanceId,
            Guid parentTypeId,
            WorkflowScheduleModes scheduleMode,
            Guid id) 
            : base(model, manufacturedType, petLeft, petTop, parentInstanceId, parentTypeId, scheduleMode, id, ComparatorTargetDisplayName)
        {
            // The initial caption shows the operator the block already holds, which may be the
            // Equals default.
            TargetDisplayName = string.Format(ComparatorTargetDisplayNameFormat, GetPropertyValue<CompareOperator, CompareOperator>(ComparatorBlock.Operator));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (ReferenceEquals(ComparatorBlock.Operator, property.Descriptor))
            {
                // The caption is rebuilt from prefix, operator text and suffix whenever the
                // operator changes; other properties leave it unchanged.
                TargetDisplayName = ComparatorTargetDisplayNamePrefix + property.GetTextValue() + ComparatorTargetDisplayNameSuffix;
            }

            base.OnPropertyChanged(property);
        }

        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            // Call the base first so CurrentContentType already reflects the new content before it
            // is checked.
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            // When the operand switches to a property, the data type of the port it replaced is
            // passed on to the first operand.
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Property)
            {
                IBlockDataType dataType = (oldContent as IDesignTimeDataPort)?.CurrentDataType;
                if (null != dataType)
                {
                    Watch(dataType);
                    return;
                }
            }
            else
            {
                // When the operand switches back to a port, the property's type is only passed on
                // if the first operand has no connection, so a connected source keeps deciding its
                // type.
                IBlockDataType dataType = (oldContent as IDesignTimeBlockProperty)?.CurrentDataType;
                IDesignTimeCompoundDataOutputPort port = (IDesignTimeCompoundDataOutputPort)GetPort(ComparatorBlock.FirstOperand.Identifier);
                // A null type is skipped, leaving the first operand's type as it was.
                if (null != dataType && !port.IsConnected)
                {
                    Watch(dataType);
                }
            }
        }

        protected override void OnPropertyDataTypeChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyDataTypeChanged(property);
            // Only the second operand's property passes its type on; other property type changes
            // are ignored.
            if (property.Descriptor.Identifier.Equals(ComparatorBlock.SecondOperand.PropertyDescriptor.Identifier))
            {
                Watch(property.CurrentDataType);
            }
        }

        protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
        {
            base.OnPortDataTypeChanged(port);
            // Only the second operand's port passes its data type on to the first operand.
            if (Equals(port.PortDescriptor.Identifier, ComparatorBlock.SecondOperand.PortDescriptor.Identifier))
            {
                Watch(port.CurrentDataType);
            }
        }

        /// <summary>
        /// Applies the given data type to the first operand port; the cast assumes that port is a
        /// compound data output port.
        /// </summary>
        private void Watch(IBlockDataType dataType)
        {
            IDesignTimeCompoundDataOutputPort port = (IDesignTimeCompoundDataOutputPort)GetPort(ComparatorBlock.FirstOperand.Identifier);
            port.CurrentDataType = dataType;
        }
    }

    /// <summary>
    /// Factory class for ComparatorBlockType elements.
    /// </summary>
    internal sealed class ComparatorBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement instance = new HierarchyElement(Strings.CategoryKey_Logic, Strings.ComparatorDisplayName, 50, 6, string.Empty, Strings.ComparatorDescription, true, true, false);
        /// <summary>
        /// Shared instance, though the public constructor still allows further factories to be
        /// created.
        /// </summary>
        public static ComparatorBlockFactory Instance = new ComparatorBlockFactory();
        public override bool CreatesInstanceBasedBlocks => false;

        public ComparatorBlockFactory() : base(ComparatorBlock.Type, instance)
        {
        }

        /// <summary>Creates a new ComparatorBlock instance inside the specified model.</summary>
        /// <param name="model">The model that this blocktype will be created in.</param>
        /// <param name="factoryKey">The key of this factory that is creating the new block instance.</param>
        /// <param name="petLeft">The left edge coordinate of the created block instance.</param>
        /// <param name="petTop">The top edge coordinate of the created block instance.</param>
        /// <param name="parentInstanceId">The model in which this workflow exists.</param>
        /// <param name="parentTypeId">The ID of the Workflow in which this instance was created.</param>
        /// <param name="id">The ID of the newly created instance.</param>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string factoryKey, double petLeft, double petTop, Guid parentInstanceId, Guid parentTypeId, WorkflowScheduleModes schedulingMode, System.Guid id)
        {
            // ManufacturedType is passed through so each block is tied to the type this factory
            // was built with.
            return new ComparatorDesignTimeBlock(model, ManufacturedType, petLeft, petTop, parentInstanceId, parentTypeId, schedulingMode, id);
        }
    }
}
