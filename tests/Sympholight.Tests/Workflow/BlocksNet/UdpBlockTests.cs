using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using A;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksNet
{
    /// <summary>
    /// The UDP sender and receiver blocks as a designed workflow runs them: text put into the
    /// sender goes out as a datagram on this machine and comes out of the receiver listening there.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class UdpBlockTests : IDisposable
    {
        private static readonly StringPortDescriptor TextOut = new StringPortDescriptor("text", "text", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.udpsource", "Source", false, new IPortDescriptor[] { TextOut });

        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SourceType, id, null, mode, instance)
            {
            }

            public void Emit(string value)
            {
                GetPort<string, string>(TextOut).SetValueFromOwner(this, value);
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        private sealed class SourceFactory : RuntimeBlockFactory
        {
            public SourceFactory() : base(SourceType)
            {
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return new SourceBlock(workflowModel, initializationTarget, blockId, scheduleMode, parentId);
            }
        }

        private sealed class SourceDesignBlock : DesignTimeBlock
        {
            public SourceDesignBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, SourceType, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class SourceDesignFactory : DesignTimeBlockFactory
        {
            public SourceDesignFactory() : base(SourceType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new SourceDesignBlock(owner, x, y, tab, id, mode, instance);
            }
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel model;
        private readonly UdpSocketPool pool = new UdpSocketPool();

        public UdpBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            model = new RuntimeWorkflowModel(scheduler, null);
            model.RegisterBlockFactory(new SourceFactory());
            model.RegisterBlockFactory(new RuntimeUdpSendBlockFactory(pool));
            model.RegisterBlockFactory(new RuntimeUdpReceiveBlockFactory(pool));
        }

        public void Dispose()
        {
            model.Clear();
            model.Dispose();
            scheduler.Deinitialize();
            pool.Dispose();
            IoC.Dispose();
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Binds exclusively, as Mono's UDP sockets allow a second plain bind to a port in use.
        /// </summary>
        private static bool CanBind(int port)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
            {
                try
                {
                    socket.Bind(new IPEndPoint(IPAddress.Any, port));
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        [Fact]
        public void TextSentByTheSenderArrivesAtTheReceiver()
        {
            var port = FreePort();
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(new SourceDesignFactory());
            design.RegisterBlockFactory(UdpSenderBlockFactory.Instance);
            design.RegisterBlockFactory(UdpReceiverBlockFactory.Instance);
            using (new EngineRuntimeAdapter(design, model))
            {
                var tab = design.CreateTab("Main").TabIdentifier;
                var receiver = (DesignTimeBlock)design.CreateDesignTimeBlock(UdpReceiverBlockDefinition.Type, 200, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                receiver.SetPropertyValue(UdpReceiverBlockDefinition.PortProperty, (long)port);
                receiver.SetPropertyValue(UdpReceiverBlockDefinition.AddressProperty, "127.0.0.1");

                var sender = (DesignTimeBlock)design.CreateDesignTimeBlock(UdpSenderBlockDefinition.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                sender.SetPropertyValue(UdpSenderBlockDefinition.PortProperty, (long)port);
                sender.SetPropertyValue(UdpSenderBlockDefinition.AddressProperty, "127.0.0.1");

                var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                Assert.NotNull(sourceDesign.GetPort(TextOut).Connect(sender.GetPort(UdpSenderBlockDefinition.afu)));

                var received = (IDesignTimeDataPort)receiver.GetPort(UdpReceiverBlockDefinition.afl);
                var source = (SourceBlock)model.FindBlock(sourceDesign.Id);
                source.Emit("lights on");

                Assert.True(WaitFor(() => Equals(received.CurrentRuntimeValue, "lights on")), "the receiver did not put out the text the sender sent");
            }
        }

        [Fact]
        public void ASenderWithALocalPortFreesItWhenRemoved()
        {
            var port = FreePort();
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(UdpSenderBlockFactory.Instance);
            using (new EngineRuntimeAdapter(design, model))
            {
                var tab = design.CreateTab("Main").TabIdentifier;
                var sender = (DesignTimeBlock)design.CreateDesignTimeBlock(UdpSenderBlockDefinition.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                sender.SetPropertyValue(UdpSenderBlockDefinition.LocalPortProperty, (long)port);
                Assert.False(CanBind(port), "the sender did not bind its local port");

                Assert.True(design.RemoveDesignTimeBlock(sender));
                Assert.True(WaitFor(() => CanBind(port)), "the removed sender still holds its local port");
            }
        }
    }
}
