// Stand-in: the WebserviceResponse block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightWebApi.Integration.Workflow.Model
{
    internal sealed class WebserviceResponseDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly WebserviceResponseDesignTimeBlockFactory Instance = new WebserviceResponseDesignTimeBlockFactory();

        private WebserviceResponseDesignTimeBlockFactory()
            : base("WebserviceResponse")
        {
        }
    }
}
