using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Base of the design-time factories of blocks bound to one device of the system model: every
    /// device of the supported types is offered as a block target (its id as target id, its name as
    /// display name), and the targets follow the devices the observer reports added or removed.
    /// </summary>
    internal abstract class DeviceTargetBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        private readonly IDevicesManager devicesManager;
        private readonly WorkflowModelReferenceObserver deviceModelProvider;
        private readonly HashSet<ISystemDeviceType> deviceTypes;
        private readonly IDesignTimeWorkflowModel model;
        private readonly ISynchronizationTarget synchronizationTarget;
        private readonly HashSet<string> targetIds = new HashSet<string>();

        protected DeviceTargetBlockFactory(IBlockType blockType, IDevicesManager devicesManager, WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes, IDesignTimeWorkflowModel model, ISynchronizationTarget synchronizationTarget, HierarchyElement hierarchy)
            : base(blockType, hierarchy)
        {
            if (deviceModelProvider == null)
            {
                throw new ArgumentNullException(nameof(deviceModelProvider));
            }
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            this.devicesManager = devicesManager;
            this.deviceModelProvider = deviceModelProvider;
            this.deviceTypes = new HashSet<ISystemDeviceType>(deviceTypes ?? Enumerable.Empty<ISystemDeviceType>());
            this.model = model;
            this.synchronizationTarget = synchronizationTarget;

            foreach (var device in deviceModelProvider.Model.Devices)
            {
                AddTarget(device);
            }
            deviceModelProvider.DevicesChanged += OnDevicesChanged;
        }

        /// <summary>
        /// One block per device.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get { return true; }
        }

        protected IDevicesManager DevicesManager
        {
            get { return devicesManager; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel, string target, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return CreateTargetBlock(designTimeModel, target, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }

        protected abstract IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string target, double modelX, double modelY,
            Guid registrationModelIdentifier, Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id);

        /// <summary>
        /// The name of the device <paramref name="target"/> names, or an empty string when there is
        /// no such device.
        /// </summary>
        protected string GetTargetDisplayName(string target)
        {
            Guid id;
            if (string.IsNullOrEmpty(target) || !Guid.TryParse(target, out id))
            {
                return string.Empty;
            }
            var device = deviceModelProvider.Model.Devices.FirstOrDefault(d => d.ID == id);
            return device != null ? device.Name ?? string.Empty : string.Empty;
        }

        public void Dispose()
        {
            deviceModelProvider.DevicesChanged -= OnDevicesChanged;
        }

        private void OnDevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> e)
        {
            Action update = () =>
            {
                if (e.Action == ListAction.Clear)
                {
                    foreach (var id in targetIds.ToList())
                    {
                        RemoveTarget(id);
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (var device in e.OldItems)
                    {
                        RemoveTarget(device.ID.ToString());
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var device in e.NewItems)
                    {
                        AddTarget(device);
                    }
                }
            };
            if (synchronizationTarget != null)
            {
                synchronizationTarget.ExecuteSynchronized(update);
            }
            else
            {
                update();
            }
        }

        private void AddTarget(ISystemDevice device)
        {
            var id = device.ID.ToString();
            if (!deviceTypes.Contains(device.Type) || !targetIds.Add(id))
            {
                return;
            }
            var name = device.Name ?? string.Empty;
            var hierarchyElement = new HierarchyElement(VisualHierarchy) { DisplayName = name };
            model.AddTargetInstance(ManufacturedType, new TargetInstance(id, name, string.Empty, ManufacturedType, hierarchyElement, device.ID));
        }

        private void RemoveTarget(string id)
        {
            if (targetIds.Remove(id))
            {
                model.RemoveTargetInstance(ManufacturedType, id);
            }
        }
    }
}
