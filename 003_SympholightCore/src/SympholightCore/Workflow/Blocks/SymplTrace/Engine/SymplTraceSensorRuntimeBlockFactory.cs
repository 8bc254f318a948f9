// Stand-in: the SymplTraceSensor runtime block does not compile yet; this factory takes the block's type
// (SymplTrace.Model.SymplTraceSensorBlock.Type, made by its design-time factory) so shows holding the
// block load; the runtime block does nothing.
namespace SympholightCore.Workflow.Blocks.SymplTrace.Engine
{
    internal sealed class SymplTraceSensorRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public SymplTraceSensorRuntimeBlockFactory(params object[] services)
            : base(global::SympholightCore.Workflow.Blocks.SymplTrace.Model.SymplTraceSensorBlock.Type)
        {
        }
    }
}
