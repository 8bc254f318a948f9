/*
 * Defines a block type with only the enable and workflow-trigger ports and no properties, passing
 * the same string table entry as both of its first two arguments; unlike Dmx512ThruPointBlock it
 * has no launch-channel property.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightEngine.BlockTypes
{
    internal static class DynamicDmx512ThruPointBlock
    {
        public static readonly IBlockType Type;

        static DynamicDmx512ThruPointBlock()
        {
            IPortDescriptor[] ports =
            {
                StandardPorts.EnablePort,
                StandardPorts.WorkflowTrigger
            };

            Type = new FixedDmxThruPassBlockType
                      (StringTable.DynamicDmx512ThruPoint,
                       StringTable.DynamicDmx512ThruPoint,
                       false,
                       ports,
                       null,
                       null);
        }
    }
}
