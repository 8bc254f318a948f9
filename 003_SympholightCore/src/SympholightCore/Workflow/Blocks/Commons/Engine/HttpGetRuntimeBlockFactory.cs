// Stand-in: the HttpGet block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class HttpGetRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly HttpGetRuntimeBlockFactory Instance = new HttpGetRuntimeBlockFactory();

        private HttpGetRuntimeBlockFactory()
            : base("HttpGet")
        {
        }
    }
}
