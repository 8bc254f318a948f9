using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// The device list the workflow's device blocks choose from follows the show's system model.
    /// </summary>
    public class WorkflowModelReferenceObserverTests
    {
        [Fact]
        public void DevicesAddedToAndDeletedFromTheShowArePassedOnOnlyWhileActive()
        {
            var systemModel = new SystemModel();
            var observer = new WorkflowModelReferenceObserver(systemModel, null);
            var changes = new List<ListChangedEventArgs<ISystemDevice>>();
            observer.DevicesChanged += (s, e) => changes.Add(e);
            var type = ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0);

            systemModel.Create(type, Guid.NewGuid());
            Assert.Empty(changes);

            observer.Activate();
            var device = systemModel.Create(type, Guid.NewGuid());
            systemModel.Delete(new[] { device });

            Assert.Equal(2, changes.Count);
            Assert.Same(device, Assert.Single(changes[0].NewItems));
            Assert.Same(device, Assert.Single(changes[1].OldItems));
            Assert.Same(systemModel, observer.Model);

            observer.Dispose();
            systemModel.Create(type, Guid.NewGuid());
            Assert.Equal(2, changes.Count);
        }
    }
}
