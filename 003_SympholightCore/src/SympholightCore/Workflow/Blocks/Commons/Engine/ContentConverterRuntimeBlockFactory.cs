// Stand-in: the ContentConverter block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ContentConverterRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ContentConverterRuntimeBlockFactory Instance = new ContentConverterRuntimeBlockFactory();

        private ContentConverterRuntimeBlockFactory()
            : base("ContentConverter")
        {
        }
    }
}
