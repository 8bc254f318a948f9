/*
 * Builds the descriptor set for a day-light block type once, in a static constructor, and pairs it
 * with a design-time block and a factory that create instances from it. The block type combines
 * the shared bool ports xn and xo, the input xf and two event outputs with several properties: an
 * enum initial-state property, three non-negative Int64 properties and one Int64 input that can
 * switch between port and property. The factory's static Instance passes this Definition and its
 * own hierarchy entry to the base factory, and CreateBlockCore builds each new block on the same
 * Definition.
 */
using System;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    static partial class DayLightBlockDescriptors
    {
        public static readonly IBlockType Definition;
        public static readonly EventOutPortDescriptor FirstEventOut;
        public static readonly EventOutPortDescriptor SecondEventOut;
        public static readonly EnumBlockPropertyDescriptor<DayLightInitialStates> InitialState;
        public static readonly Int64BlockPropertyDescriptor FirstInt64Property;
        public static readonly Int64BlockPropertyDescriptor SecondInt64Property;
        public static readonly Int64BlockPropertyDescriptor ThirdInt64Property;
        public static readonly InterchangeableInputDescriptor InterchangeableInput;
        static DayLightBlockDescriptors()
        {
            xf = new Int64PortDescriptor(OPS.K(53173), OPS.K(63625), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            FirstEventOut = new EventOutPortDescriptor(OPS.K(63648), OPS.K(48938), null);
            SecondEventOut = new EventOutPortDescriptor(OPS.K(63663), OPS.K(48976), null);
            // InitialState defaults to DayLightInitialStates.DoNothing and, like the Int64
            // properties below, can be read at design time and at runtime.
            InitialState = new EnumBlockPropertyDescriptor<DayLightInitialStates>(OPS.K(63680), OPS.K(63705), DayLightInitialStates.DoNothing, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(63732), null, Array.Empty<IBlockDataType>());
            FirstInt64Property = new Int64BlockPropertyDescriptor(OPS.K(63914), OPS.K(63914), 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(63933), null, Array.Empty<IBlockDataType>());
            SecondInt64Property = new Int64BlockPropertyDescriptor(OPS.K(64127), OPS.K(64142), 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(64173), null, Array.Empty<IBlockDataType>());
            ThirdInt64Property = new Int64BlockPropertyDescriptor(OPS.K(64373), OPS.K(64390), 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(64419), null, Array.Empty<IBlockDataType>());
            // The interchangeable input bundles an Int64 port that accepts both port modes with an
            // Int64 property that defaults to 50. It starts out in its Property form.
            InterchangeableInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(OPS.K(64617), OPS.K(64650), PortDirection.In, AllowedPortModes.Both, null, 1, 1), new Int64BlockPropertyDescriptor(OPS.K(64617), OPS.K(64675), 50L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(64700), null, Array.Empty<IBlockDataType>()), InterchangeableInputType.Property);
            // Each Int64 value, including the property half of the interchangeable input, is
            // limited to 0 through long.MaxValue. These attributes are added before Definition is
            // built from the same descriptor objects.
            FirstInt64Property.AddAttributes(new BlockPropertyValueRangeAttribute(0L, long.MaxValue));
            SecondInt64Property.AddAttributes(new BlockPropertyValueRangeAttribute(0L, long.MaxValue));
            ThirdInt64Property.AddAttributes(new BlockPropertyValueRangeAttribute(0L, long.MaxValue));
            InterchangeableInput.PropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0L, long.MaxValue));
            // Reading BoolPortDescriptors.xn and xo runs that class's static constructor first, so
            // both entries are already set here.
            IPortDescriptor[] port_descriptors = new IPortDescriptor[]
            {
                BoolPortDescriptors.xn,
                BoolPortDescriptors.xo,
                xf,
                FirstEventOut,
                SecondEventOut
            };
            BlockPropertyDescriptor[] property_descriptors = new BlockPropertyDescriptor[]
            {
                InitialState,
                FirstInt64Property,
                SecondInt64Property,
                ThirdInt64Property
            };
            // The interchangeable input goes in its own array rather than in property_descriptors.
            // Definition is assigned last, so it exists only once every descriptor is configured.
            Definition = new BlockType(OPS.K(64751), OPS.K(64796), false, port_descriptors, property_descriptors, new InterchangeableInputDescriptor[]
            {
                InterchangeableInput
            });
        }
    }
    class DayLightDesignTimeBlock : DesignTimeBlock
    {
        public DayLightDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, DayLightBlockDescriptors.Definition, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) { }
    }
    class DayLightBlockFactory : DesignTimeBlockFactory
    {
        public DayLightBlockFactory() : base(DayLightBlockDescriptors.Definition, Hierarchy) { }
        /// <summary>
        /// Declared before Instance so that it is already set when static initialization reaches
        /// the Instance constructor.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(OPS.K(64815), OPS.K(64796), 70, 2, string.Empty, OPS.K(64830), true, true, false);
        public static DayLightBlockFactory Instance = new DayLightBlockFactory();
        public override bool CreatesInstanceBasedBlocks { get { return false; } }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) => new DayLightDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
    }
}
