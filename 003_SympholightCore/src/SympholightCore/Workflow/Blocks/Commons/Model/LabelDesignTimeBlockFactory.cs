// Stand-in: the Label block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class LabelDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly LabelDesignTimeBlockFactory Instance = new LabelDesignTimeBlockFactory();

        private LabelDesignTimeBlockFactory()
            : base("Label")
        {
        }
    }
}
