// Stand-in: the AdministrationQuery block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class AdministrationQueryDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly AdministrationQueryDesignTimeBlockFactory Instance = new AdministrationQueryDesignTimeBlockFactory();

        private AdministrationQueryDesignTimeBlockFactory()
            : base("AdministrationQuery")
        {
        }
    }
}
