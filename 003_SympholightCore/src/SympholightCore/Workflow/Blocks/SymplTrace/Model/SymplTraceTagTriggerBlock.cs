using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Content;
using Torverex.Content.TextContent;
using SympholightCore.Workflow.Model;
using Torverex.Scripting.Compatibility;
using System;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Describes the tag trigger block, built on BlockType rather than DataflowBlockType like the
    /// other two blocks. Static field initializers run in written order, so Type must stay below
    /// the descriptors it lists, or it would capture null. Ids come from nameof, so renaming a
    /// field changes the id that matches it. Only the discovery timeout is bounded, to 1 through
    /// 864000 seconds, which is ten days. Its default of 60 seconds lies inside that range. The tag
    /// address and discoverer properties carry no range attribute. The discoverer property has a
    /// null default, so it holds no value until set.
    /// </summary>
    public static class SymplTraceTagTriggerBlock
    {
        /// <summary>
        /// Indication of a raising flank of TagAddress detection.
        /// </summary>
        public static readonly EventOutPortDescriptor PortTagAppeared = new EventOutPortDescriptor(
            id: nameof(PortTagAppeared),
            title: A.OPS.K(30472));

        /// <summary>
        /// Indication of a falling flank of TagAddress detection.
        /// </summary>
        public static readonly EventOutPortDescriptor PortTagDisappeared = new EventOutPortDescriptor(
            id: nameof(PortTagDisappeared),
            title: A.OPS.K(30521)
        );


        /// <summary>
        /// Specify the hexadecimal address of the Tag to trigger an event in this block.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor TagAddressProperty = new StringBlockPropertyDescriptor(
            id: nameof(TagAddressProperty),
            title: A.OPS.K(30579),
            string.Empty,
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            A.OPS.K(30618)
        );


        /// <summary>
        /// The Tag Discoverer that sends updates to this block.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor DiscovererProperty = new StringBlockPropertyDescriptor(
            id: nameof(DiscovererProperty),
            title: A.OPS.K(30661),
            defaultValue: null,
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            A.OPS.K(30710));


        /// <summary>
        /// Maximum number of seconds the tag discoverer waits
        /// that the Tag is detected before presumes it is absent.
        /// If the discoverer detects the tag disappears, a tag-missed event is
        /// distributed. This block then signals PortTagDisappeared.
        /// If the Tag appears again, discovery starts again and will inform
        /// this block. This triggers PortTagAppeared.
        /// This block will wait for detection until it is stopped via the
        /// ExecutionRequest port.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor DiscoveryTimeoutProperty = new Int64BlockPropertyDescriptor(
            id: nameof(DiscoveryTimeoutProperty),
            title: A.OPS.K(30797),
            defaultValue: 60L,
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            A.OPS.K(30899)
        );

        /// <summary>
        /// The IL type object of this block.
        /// </summary>
        public static readonly IBlockType Type = new BlockType(
            nameof(T.tx_sympltraceTagTriggerBlockName),
            nameof(T.tx_sympltraceTagTriggerBlockDescription), false, isDeprecated : false,
            ports: new IPortDescriptor[]
            {
                // Interrupt with StopExecution
                StandardInPorts.ExecutionRequest,
                // Interrupt to notify Stop Execution Completed.
                StandardOutPorts.ExecutionCompleted,
                // Indication of a raising flank of TagAddress detection.
                PortTagAppeared,
                // Indication of a falling flank of TagAddress detection.
                PortTagDisappeared
            },
            new BlockPropertyDescriptor[]
            {
                TagAddressProperty,
                DiscovererProperty,
                DiscoveryTimeoutProperty.AddAttributes(
                    new BlockPropertyValueRangeAttribute(1L, 864000L))
            });
    }
}
