/*
 * Builds the static type of a block whose five ports are all passive inputs, four Int64 and one
 * Bool. The type has no block properties.
 */
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System.Collections.Generic;

namespace A
{
    internal static partial class Int64InputsBlock
    {
        public static readonly IBlockType Type;

        static Int64InputsBlock()
        {
            ug = new Int64PortDescriptor(EHC.H(29897), EHC.H(29914), PortDirection.In, AllowedPortModes.Passive, null);
            E = new Int64PortDescriptor(EHC.H(29951), EHC.H(29976), PortDirection.In, AllowedPortModes.Passive);
            I = new Int64PortDescriptor(EHC.H(29999), EHC.H(30020), PortDirection.In, AllowedPortModes.Passive);
            uh = new BoolPortDescriptor(EHC.H(30037), EHC.H(30037), PortDirection.In, AllowedPortModes.Passive);
            K = new Int64PortDescriptor(EHC.H(30046), EHC.H(30073), PortDirection.In, AllowedPortModes.Passive);
            // Ports go into the type in this order: three Int64 inputs, the Bool input, then the
            // last Int64 input.
            IPortDescriptor[] propertyDescriptors = new IPortDescriptor[5]
            {
        ug,
        E,
        I,
        uh,
        K
            };
            Type = new BlockType(EHC.H(30112), EHC.H(30155), false, propertyDescriptors, (IList<BlockPropertyDescriptor>)null);
        }
    }
}
