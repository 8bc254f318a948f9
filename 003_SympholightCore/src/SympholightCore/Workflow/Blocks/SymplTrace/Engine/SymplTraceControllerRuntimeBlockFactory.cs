// Stand-in: the SymplTraceController runtime block does not compile yet; this factory takes the block's type
// (SymplTrace.Model.SymplTraceControllerBlock.Type, made by its design-time factory) so shows holding the
// block load; the runtime block does nothing.
namespace SympholightCore.Workflow.Blocks.SymplTrace.Engine
{
    internal sealed class SymplTraceControllerRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public SymplTraceControllerRuntimeBlockFactory(params object[] services)
            : base(global::SympholightCore.Workflow.Blocks.SymplTrace.Model.SymplTraceControllerBlock.Type)
        {
        }
    }
}
