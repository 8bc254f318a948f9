// Stand-in: stands in for SympholightCore.Workflow.Blocks.Misc.Model.MqttReceiverDesignTimeBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Misc/Model/MqttReceiverDesignTimeBlockFactory.cs) is out of the build: the dongle feature service and feature flags its licence check reads exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal sealed class MqttReceiverDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly MqttReceiverDesignTimeBlockFactory Instance = new MqttReceiverDesignTimeBlockFactory();

        private MqttReceiverDesignTimeBlockFactory()
            : base("MqttReceiver")
        {
        }
    }
}
