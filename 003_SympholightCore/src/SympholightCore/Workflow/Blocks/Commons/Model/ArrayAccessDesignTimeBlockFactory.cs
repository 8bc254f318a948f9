// Stand-in: the ArrayAccess block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ArrayAccessDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ArrayAccessDesignTimeBlockFactory Instance = new ArrayAccessDesignTimeBlockFactory();

        private ArrayAccessDesignTimeBlockFactory()
            : base("ArrayAccess")
        {
        }
    }
}
