// Stand-in: the HttpClient block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class HttpClientDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly HttpClientDesignTimeBlockFactory Instance = new HttpClientDesignTimeBlockFactory();

        private HttpClientDesignTimeBlockFactory()
            : base("HttpClient")
        {
        }
    }
}
