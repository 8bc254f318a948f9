// Stand-in: the DigitalInput block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Devices.Engine
{
    internal sealed class DigitalInputRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DigitalInputRuntimeBlockFactory(params object[] services)
            : base("DigitalInput")
        {
        }
    }
}
