// Stand-in: the SimpleMail block's design side is not in this source tree; its runtime is the built
// send-mail block (SendMail.Descriptor, registered for the first commit's SimpleMail runtime
// factory). This factory registers a design block of that type, with its ports and properties, so
// that a placed or saved block gets its runtime block.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class SimpleMailDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public SimpleMailDesignTimeBlockFactory(params object[] services)
            : base(global::SympholightCore.Workflow.Blocks.SendMail.SendMail.Descriptor)
        {
        }
    }
}
