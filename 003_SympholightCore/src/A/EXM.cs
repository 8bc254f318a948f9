using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Describes the gateway block: an event on its input passes to its output while the block is
    /// enabled. Its runtime block is GatewayBlock; the type and port identifiers are this tree's own.
    /// </summary>
    internal static class EXM
    {
        public static readonly IBlockType K;
        public static readonly EventInPortDescriptor xr;
        public static readonly EventOutPortDescriptor xq;

        static EXM()
        {
            xr = new EventInPortDescriptor("Input", "Input");
            xq = new EventOutPortDescriptor("Output", "Output");
            K = new BlockType("Gateway", "Gateway", false, new IPortDescriptor[] { xr, xq });
        }
    }
}
