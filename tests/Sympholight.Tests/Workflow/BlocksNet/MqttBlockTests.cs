using System.Linq;
using System.Text;
using System.Threading;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.DistributedData.NetFramework;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksNet
{
    /// <summary>
    /// The MQTT sender and receiver blocks as CoreLifetimeManager registers them, on a machine
    /// whose dongle grants no MQTT feature (here: no dongle).
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class MqttBlockTests
    {
        [Fact]
        public void WithoutTheDonglesMqttFeatureNothingIsSentOrReceived()
        {
            using (var bench = new BlockTestBench())
            {
                bench.Design.RegisterBlockFactory(MqttSenderDesignTimeBlockFactory.Instance);
                bench.Design.RegisterBlockFactory(MqttReceiverDesignTimeBlockFactory.Instance);
                bench.Runtime.RegisterBlockFactory(new MqttSenderRuntimeBlockFactory());
                bench.Runtime.RegisterBlockFactory(new MqttReceiverRuntimeBlockFactory());
                var hub = IoC.Get<DataHubClient>();
                var delivered = 0;
                hub.MqttMessageReceived += (s, e) => Interlocked.Increment(ref delivered);

                var receiver = bench.Place(MqttReceiverBlock.Type);
                receiver.SetPropertyValue(MqttReceiverBlock.MqttValuesSetup, new MqttReceiveBlockItemListModel { new MqttReceiveBlockItemModel("level", MqttValueType.String, "hall/level") });
                var sender = bench.Place(MqttSenderBlock.Type);
                sender.SetPropertyValue(MqttSenderBlock.MqttValuesSetup, new MqttSendBlockItemListModel { new MqttSendBlockItemModel("level", MqttValueType.String, "hall/level", false) });
                var source = bench.Place(BlockTestBench.SourceType);
                Assert.NotNull(source.GetPort(BlockTestBench.TextOut).Connect(sender.Ports.Single(p => p.Identifier == MqttSenderBlock.InputPortIdentifierPrefix + "level")));

                // The sender's run is refused, so nothing reaches the hub.
                bench.Running<BlockTestBench.SourceBlock>(source).Emit("50");
                Assert.True(BlockTestBench.WaitFor(() => bench.Running<RuntimeBlock>(sender).ExecutionFailed), "the sender ran without the MQTT feature");
                Assert.Equal(0, delivered);

                // A message on the receiver's topic reaches its subscription, but not its port.
                hub.PublishToMqttRetain("hall/level", Encoding.UTF8.GetBytes("50"), false);
                Assert.Equal(1, delivered);
                var received = bench.Running<RuntimeBlock>(receiver).Ports.OfType<RuntimeDataPort>().Single(p => p.Identifier == MqttReceiverBlock.OutputPortIdentifierPrefix + "level");
                Assert.Null(received.GetCurrentValue());
            }
        }
    }
}
