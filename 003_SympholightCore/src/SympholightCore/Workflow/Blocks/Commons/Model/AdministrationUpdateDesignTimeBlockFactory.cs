// Stand-in: the AdministrationUpdate block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class AdministrationUpdateDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly AdministrationUpdateDesignTimeBlockFactory Instance = new AdministrationUpdateDesignTimeBlockFactory();

        private AdministrationUpdateDesignTimeBlockFactory()
            : base("AdministrationUpdate")
        {
        }
    }
}
