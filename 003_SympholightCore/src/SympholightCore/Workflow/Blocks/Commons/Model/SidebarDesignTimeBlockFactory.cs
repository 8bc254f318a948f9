// Stand-in: the Sidebar block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class SidebarDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly SidebarDesignTimeBlockFactory Instance = new SidebarDesignTimeBlockFactory();

        private SidebarDesignTimeBlockFactory()
            : base("Sidebar")
        {
        }
    }
}
