using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// Tells the workflow's device block factories which devices of the system model they can refer
    /// to: it passes on devices added to or deleted from the system model and changed device
    /// attributes. While a show loads the system model is rebuilt device by device; those changes are
    /// held back and the whole device list is passed on once the load has finished.
    /// </summary>
    internal sealed class WorkflowModelReferenceObserver : IDisposable
    {
        private readonly ISystemModel systemModel;
        private readonly IShowFileManager showFileManager;
        private bool loading;

        public WorkflowModelReferenceObserver(ISystemModel systemModel, IShowFileManager showFileManager)
        {
            if (systemModel == null) throw new ArgumentNullException(nameof(systemModel));
            this.systemModel = systemModel;
            this.showFileManager = showFileManager;
        }

        /// <summary>
        /// The system model whose devices the blocks refer to.
        /// </summary>
        public ISystemModel Model
        {
            get { return systemModel; }
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Devices came into the system model (NewItems), left it (OldItems), or, after a show load
        /// or when the model was cleared, the whole list changed (Clear, NewItems holding every
        /// device).
        /// </summary>
        public event EventHandler<ListChangedEventArgs<ISystemDevice>> DevicesChanged;

        /// <summary>
        /// An attribute of a device in the system model changed.
        /// </summary>
        public event EventHandler<AttributeEventArgs> AttributeChanged;

        /// <summary>
        /// A device in the system model was renamed.
        /// </summary>
        public event EventHandler<AssetNameChangedEventArgs> DeviceDetailsChanged;

        public void Activate()
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            systemModel.DevicesCreated += OnDevicesCreated;
            systemModel.DeviceDeleted += OnDeviceDeleted;
            systemModel.Cleared += OnCleared;
            systemModel.AttributeChanged += OnAttributeChanged;
            if (showFileManager != null)
            {
                showFileManager.PrepareLoad += OnPrepareLoad;
                showFileManager.FinishLoad += OnFinishLoad;
            }
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            IsActive = false;
            systemModel.DevicesCreated -= OnDevicesCreated;
            systemModel.DeviceDeleted -= OnDeviceDeleted;
            systemModel.Cleared -= OnCleared;
            systemModel.AttributeChanged -= OnAttributeChanged;
            if (showFileManager != null)
            {
                showFileManager.PrepareLoad -= OnPrepareLoad;
                showFileManager.FinishLoad -= OnFinishLoad;
            }
        }

        public void Dispose()
        {
            Deactivate();
        }

        private void OnPrepareLoad(object sender, EventArgs e)
        {
            loading = true;
        }

        private void OnFinishLoad(object sender, EventArgs e)
        {
            loading = false;
            RaiseWholeList();
        }

        private void OnCleared(object sender, EventArgs e)
        {
            if (!loading)
            {
                RaiseWholeList();
            }
        }

        private void OnDevicesCreated(object sender, SystemDeviceEventArgs e)
        {
            if (!loading)
            {
                DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, new List<ISystemDevice>(e.Devices), ListAction.Add));
            }
        }

        private void OnDeviceDeleted(object sender, SystemDeviceEventArgs e)
        {
            if (!loading)
            {
                DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(new List<ISystemDevice>(e.Devices), null, ListAction.Remove));
            }
        }

        private void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (!loading)
            {
                AttributeChanged?.Invoke(this, e);
                if (e.Attribute.Owner is ISystemDevice device && ReferenceEquals(e.Attribute.Descriptor, Torverex.Devices.Configuration.SystemDevice.NameAttribute))
                {
                    DeviceDetailsChanged?.Invoke(this, new AssetNameChangedEventArgs(device.ID, device.Name));
                }
            }
        }

        private void RaiseWholeList()
        {
            DevicesChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, new List<ISystemDevice>(systemModel.Devices), ListAction.Clear));
        }
    }
}
