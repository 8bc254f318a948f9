// Stand-in: stands in for SympholightCore.Workflow.Blocks.SendMail.SendMailRuntimeBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/SendMail/FWM.cs) is out of the build: the SendMail block definition and the long-running block base it builds on exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.SendMail
{
    internal sealed class SendMailRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly SendMailRuntimeBlockFactory Instance = new SendMailRuntimeBlockFactory();

        private SendMailRuntimeBlockFactory()
            : base("SendMail")
        {
        }
    }
}
