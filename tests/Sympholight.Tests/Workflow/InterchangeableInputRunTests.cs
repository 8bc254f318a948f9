using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// An input the designer can switch between a port and a fixed value (property): the running
    /// block gets the value the designer sets.
    /// </summary>
    [Collection("Workflow engine")]
    public class InterchangeableInputRunTests : IDisposable
    {
        private static readonly InterchangeableInputDescriptor Offset = new InterchangeableInputDescriptor(
            new DoublePortDescriptor("offset", "offset", PortDirection.In),
            new DoubleBlockPropertyDescriptor("offset", "offset", 0.0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty),
            InterchangeableInputType.Port);

        private static readonly IBlockType OffsetType = new BlockType("inputrun.offset", "Offset", false, new IPortDescriptor[0], null, new[] { Offset });

        private sealed class OffsetDesignBlock : DesignTimeBlock
        {
            public OffsetDesignBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, OffsetType, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class OffsetDesignFactory : DesignTimeBlockFactory
        {
            public OffsetDesignFactory() : base(OffsetType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new OffsetDesignBlock(owner, x, y, tab, id, mode, instance);
            }
        }

        private sealed class OffsetRuntimeBlock : RuntimeBlock
        {
            public OffsetRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designTimeBlock, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, OffsetType, id, designTimeBlock, mode, instance)
            {
            }

            public RuntimeBlockProperty OffsetProperty => Properties.SingleOrDefault(p => p.Descriptor.Identifier == "offset");

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        private sealed class OffsetRuntimeFactory : RuntimeBlockFactory
        {
            public OffsetRuntimeFactory() : base(OffsetType)
            {
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return new OffsetRuntimeBlock(workflowModel, initializationTarget, blockId, configuration, scheduleMode, parentId);
            }
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel runtime;

        public InterchangeableInputRunTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            runtime.RegisterBlockFactory(new OffsetRuntimeFactory());
        }

        public void Dispose()
        {
            runtime.Clear();
            runtime.Dispose();
            scheduler.Deinitialize();
            IoC.Dispose();
        }

        [Fact]
        public void InputSwitchedToAFixedValueGivesTheRunningBlockThatValue()
        {
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(new OffsetDesignFactory());
            var tab = design.CreateTab("Main").TabIdentifier;
            using (new EngineRuntimeAdapter(design, runtime, true))
            {
                var block = design.CreateDesignTimeBlock(OffsetType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var running = Assert.IsType<OffsetRuntimeBlock>(runtime.FindBlock(block.Id));
                Assert.Null(running.OffsetProperty);
                Assert.NotNull(running.FindPort("offset"));

                var input = block.InterchangeableInputs.Single();
                input.CurrentContentType = InterchangeableInputType.Property;
                ((IDesignTimeBlockProperty<double>)input.CurrentContent).Value = 2.5;

                Assert.Null(running.FindPort("offset"));
                Assert.NotNull(running.OffsetProperty);
                Assert.Equal(2.5, running.OffsetProperty.Value);
            }
        }
    }
}
