// Stand-in: the ContentConverter block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ContentConverterDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ContentConverterDesignTimeBlockFactory Instance = new ContentConverterDesignTimeBlockFactory();

        private ContentConverterDesignTimeBlockFactory()
            : base("ContentConverter")
        {
        }
    }
}
