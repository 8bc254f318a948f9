// Stand-in: the Constant block's runtime side is not in this source tree; this factory registers a
// runtime block for the constant's design-time type (A.ConstantBlockDescriptors.Definition) so shows holding constants load and
// run; the runtime block does nothing (its outputs keep their defaults).
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ConstantRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ConstantRuntimeBlockFactory Instance = new ConstantRuntimeBlockFactory();

        private ConstantRuntimeBlockFactory()
            : base(global::A.ConstantBlockDescriptors.Definition)
        {
        }
    }
}
