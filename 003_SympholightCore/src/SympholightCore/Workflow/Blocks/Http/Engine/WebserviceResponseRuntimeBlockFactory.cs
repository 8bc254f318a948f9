// Stand-in: the WebserviceResponse block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Http.Engine
{
    internal sealed class WebserviceResponseRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly WebserviceResponseRuntimeBlockFactory Instance = new WebserviceResponseRuntimeBlockFactory();

        private WebserviceResponseRuntimeBlockFactory()
            : base("WebserviceResponse")
        {
        }
    }
}
