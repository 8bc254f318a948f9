// Stand-in: the ContentSourcePreprocessor block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ContentSourcePreprocessorDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ContentSourcePreprocessorDesignTimeBlockFactory Instance = new ContentSourcePreprocessorDesignTimeBlockFactory();

        private ContentSourcePreprocessorDesignTimeBlockFactory()
            : base("ContentSourcePreprocessor")
        {
        }
    }
}
