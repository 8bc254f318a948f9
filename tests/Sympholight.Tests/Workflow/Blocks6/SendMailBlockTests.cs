using System.Net;
using System.Net.Sockets;
using SympholightCore.Workflow.Blocks.Commons.Model;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Blocks.SendMail;
using SympholightCore.Workflow.Blocks.Utility.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks6
{
    /// <summary>
    /// The send-mail block as the program's designer and runtime factories make it, on the shared bench: its
    /// event sends through the SMTP server set in its properties; no mail is sent here, the server
    /// is a port on this machine where nothing listens, so the block reports the failure on its
    /// Done port and the workflow goes on.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SendMailBlockTests
    {
        [Fact]
        public void ASendThatFailsFiresDoneNotOnDone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using var bench = new BlockTestBench(PulseGeneratorBlockFactory.Instance);
            bench.Design.RegisterBlockFactory(new SimpleMailDesignTimeBlockFactory());
            bench.Runtime.RegisterBlockFactory(SendMailRuntimeBlockFactory.Instance);
            var pulse = bench.Place(PulseGeneratorBlock.Type);
            var mail = bench.Place(SendMail.Descriptor);
            var failed = bench.Place(BlockTestBench.SinkType);
            var sent = bench.Place(BlockTestBench.SinkType);
            mail.SetPropertyValue(SendMail.EmailServerProperty, "localhost");
            mail.SetPropertyValue(SendMail.EmailServerPortProperty, (long)closedPort);
            mail.SetPropertyValue(SendMail.UserNameProperty, "show@localhost");
            mail.SetPropertyValue(SendMail.RecipientsProperty, "operator@localhost");
            pulse.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 1.0);
            Assert.NotNull(mail.GetPort(SendMail.DonePort).Connect(failed.GetPort(BlockTestBench.EventIn)));
            Assert.NotNull(mail.GetPort(SendMail.OnDonePort).Connect(sent.GetPort(BlockTestBench.EventIn)));
            Assert.NotNull(pulse.GetPort(PulseGeneratorBlock.PulseOutput).Connect(mail.GetPort(CommonPortDescriptors.EventInput)));

            Assert.True(BlockTestBench.WaitFor(() => bench.Running<BlockTestBench.SinkBlock>(failed).Events >= 1), "the failed send was not reported on Done");
            Assert.Equal(0, bench.Running<BlockTestBench.SinkBlock>(sent).Events);
        }
    }
}
