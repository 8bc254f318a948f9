// Stand-in: the HttpPost block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class HttpPostRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly HttpPostRuntimeBlockFactory Instance = new HttpPostRuntimeBlockFactory();

        private HttpPostRuntimeBlockFactory()
            : base("HttpPost")
        {
        }
    }
}
