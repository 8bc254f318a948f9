// Stand-in: stands in for SympholightCore.Workflow.Blocks.Misc.Engine.MqttSenderRuntimeBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Misc/Engine/MqttSenderRuntimeBlockFactory.cs) is out of the build: the dongle feature service and feature flags its licence check reads exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal sealed class MqttSenderRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public MqttSenderRuntimeBlockFactory()
            : base("MqttSender")
        {
        }
    }
}
