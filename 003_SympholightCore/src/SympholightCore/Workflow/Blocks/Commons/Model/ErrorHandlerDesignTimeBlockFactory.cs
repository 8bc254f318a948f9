// Stand-in: the ErrorHandler block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ErrorHandlerDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ErrorHandlerDesignTimeBlockFactory Instance = new ErrorHandlerDesignTimeBlockFactory();

        private ErrorHandlerDesignTimeBlockFactory()
            : base("ErrorHandler")
        {
        }
    }
}
