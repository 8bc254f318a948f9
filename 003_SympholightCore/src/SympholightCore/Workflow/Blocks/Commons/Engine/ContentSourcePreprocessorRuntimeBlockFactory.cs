// Stand-in: the ContentSourcePreprocessor block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ContentSourcePreprocessorRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ContentSourcePreprocessorRuntimeBlockFactory Instance = new ContentSourcePreprocessorRuntimeBlockFactory();

        private ContentSourcePreprocessorRuntimeBlockFactory()
            : base("ContentSourcePreprocessor")
        {
        }
    }
}
