// Stand-in: the ArrayAccess block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ArrayAccessRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ArrayAccessRuntimeBlockFactory Instance = new ArrayAccessRuntimeBlockFactory();

        private ArrayAccessRuntimeBlockFactory()
            : base("ArrayAccess")
        {
        }
    }
}
