/*
 * Defines, once in a static constructor, the DMX thru-point block type and its launch-channel
 * property. The type carries the enable and workflow-trigger ports plus that single property, and
 * DynamicDMX512ThruPoint reads the property to decide how many channel ports to build.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightEngine.BlockTypes
{
    internal static class Dmx512ThruPointBlock
    {
        public static readonly IBlockType Type;
        public static readonly Int64BlockPropertyDescriptor LaunchChannel;

        static Dmx512ThruPointBlock()
        {
            // Default 1 means a new block starts with one channel port; the value is editable only
            // at design time, and the range below keeps it at 1 or more.
            LaunchChannel = new Int64BlockPropertyDescriptor
                           (StringTable.LaunchChannelIdentifier,
                            StringTable.LaunchChannel,
                            1,
                            WorkflowPropertyAccess.DesignTimeOnly,
                            StringTable.LaunchChannelDescription
             );
            LaunchChannel.AddAttributes
                (new BlockPropertyValueRangeAttribute(1L, long.MaxValue));

            IPortDescriptor[] ports =
            {
                StandardPorts.EnablePort,
                StandardPorts.WorkflowTrigger
            };
            BlockPropertyDescriptor[] properties =
            {
                LaunchChannel
            };

            Type = new FixedDmxThruPassBlockType
                      (StringTable.Dmx512ThruPoint,
                       StringTable.Dmx512ThruPointIdentifier,
                       false,
                       ports,
                       properties,
                       null);
        }
    }
}
