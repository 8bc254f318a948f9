/*
 * Defines a gate block type and how it is created at design time. The static constructor of
 * GateBlock builds a passive boolean input, two outgoing event ports, Open and Close, and a
 * readable boolean Option property that defaults to false. It packs these into the BlockType
 * stored in Type. GateBlockFactory exposes one shared Instance. It turns each create request into
 * a GateDesignTimeBlock, which adds nothing to what the base sets up from GateBlock.Type.
 */
using System;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataPortContents;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

using static SympholightCore.Workflow.Blocks.Schedule.Model.Strings;

namespace SympholightCore.Workflow.Blocks.Schedule.Model
{
    internal static class GateBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor Open;
        public static readonly EventOutPortDescriptor Close;
        public static readonly BoolBlockPropertyDescriptor Option;

        static GateBlock()
        {
            // The input descriptor stays local, so only Open, Close and Option can be reached from
            // outside through GateBlock's fields.
            var input = new BoolPortDescriptor(PortGateInput, PortGateInputDescription, PortDirection.In, AllowedPortModes.Passive);
            Open = new EventOutPortDescriptor(PortGateOpen, PortGateOpenDescription);
            Close = new EventOutPortDescriptor(PortGateClose, PortGateCloseDescription);
            Option = new BoolBlockPropertyDescriptor(PropertyGateOption, PropertyGateOptionDescription, false, WorkflowPropertyAccess.DesignTimeRuntimeReadable);

            // Port order here is input, Open, Close.
            var ports = new IPortDescriptor[] { input, Open, Close };
            var properties = new BlockPropertyDescriptor[] { Option };

            Type = new BlockType(GateDisplayName, GateDescription, false, ports, properties);
        }
    }

    internal sealed class GateDesignTimeBlock : DesignTimeBlock
    {
        public GateDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes scheduleMode, System.Guid id)
            : base(model, GateBlock.Type, x, y, parentInstanceId, parentTypeId, scheduleMode, id, 80)
        {
        }
    }

    internal sealed class GateBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Static fields initialise in text order, so this entry exists before Instance runs the
        /// constructor that passes it to the base.
        /// </summary>
        private static readonly HierarchyElement instance = new HierarchyElement(Strings.CategoryKey_Schedule, Strings.GateDisplayName, 30, 4, string.Empty, Strings.GateDescription, true, true, false);

        public static GateBlockFactory Instance = new GateBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// The constructor is private, so Instance is the only GateBlockFactory; it reads
        /// GateBlock.Type, which runs GateBlock's static constructor first.
        /// </summary>
        private GateBlockFactory() : base(GateBlock.Type, instance)
        {
        }

        /// <summary>
        /// factoryKey is ignored, and each call returns a new GateDesignTimeBlock at the given
        /// position.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string factoryKey, double x, double y, System.Guid parentInstanceId, System.Guid parentTypeId, WorkflowScheduleModes schedulingMode, System.Guid id)
        {
            return new GateDesignTimeBlock(model, x, y, parentInstanceId, parentTypeId, schedulingMode, id);
        }
    }
}
