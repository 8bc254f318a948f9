using System;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Blocks.Devices.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// A target block placed in the designer without a target gets one when the user picks it
    /// (TargetBasedDesignTimeBlock.OnTargetIdChanged): the target-id property then holds it.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class TargetPickTests
    {
        [Fact]
        public void PickingATargetForABlockCreatedWithoutOneBindsIt()
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var observer = new WorkflowModelReferenceObserver(systemModel, null);
            observer.Activate();
            workflow.RegisterBlockFactory(new DmxDeviceDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { SymplNodeTypes.SymplDmx }, workflow, null));
            var device = systemModel.Create(SymplNodeTypes.SymplDmx, Guid.NewGuid());

            var designed = workflow.CreateDesignTimeBlock(DmxDeviceDesignTimeBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            designed.TargetId = device.ID.ToString();

            var targetId = (IDesignTimeBlockProperty<StringDescriptionPair>)designed.Properties.Single(p => p.Descriptor == ScriptingBlockPropertyManager.TargetId);
            Assert.Equal(device.ID.ToString(), targetId.Value.Id);
        }
    }
}
