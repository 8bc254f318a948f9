using System;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

namespace SympholightCore.Workflow.Blocks.Devices.Common
{
    /// <summary>
    /// Tracks the functional interface of the observed device.
    /// </summary>
    abstract class FunctionalInterfaceDeviceRuntimeDataBlock<TInterface> : DeviceRuntimeDataBlock
        where TInterface : class, IFunctionalInterface
    {
        /// <summary>
        /// Both collaborators are required; the constructor throws ArgumentNullException when
        /// either is null.
        /// </summary>
        protected readonly FunctionalInterfaceProvider _functionalInterfaceProvider;
        protected readonly FunctionalInterfaceRepository<TInterface> _functionalInterfaceRepository;
        /// <summary>
        /// The currently used functional interface.
        /// </summary>
        private IFunctionalInterface _currentInterface;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="designTimeBlockType">Type of the design time block.</param>
        /// <param name="devicesManager">The devices manager.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="initialOrder">The initial order.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="blockScheduleOrderId">The block schedule order identifier.</param>
        /// <param name="targetDeviceId">The target device identifier.</param>
        protected FunctionalInterfaceDeviceRuntimeDataBlock(RuntimeWorkflowModel owner, INotifyInitialized initializeCallback,
            IBlockType designTimeBlockType, DevicesManager devicesManager,
            FunctionalInterfaceProvider functionalInterfaceProvider,
            FunctionalInterfaceRepository<TInterface> repository,
            Guid id, object initialOrder, WorkflowScheduleModes scheduleMode, Guid blockScheduleOrderId, Guid targetDeviceId) :
            base(owner, initializeCallback, designTimeBlockType, devicesManager,
                id, initialOrder, scheduleMode,
                blockScheduleOrderId, targetDeviceId)
        {
            if (functionalInterfaceProvider == null)
                throw new ArgumentNullException(nameof(functionalInterfaceProvider));
            if (repository == null)
                throw new ArgumentNullException(nameof(repository));
            _functionalInterfaceProvider = functionalInterfaceProvider;
            _functionalInterfaceRepository = repository;
            // The block stays subscribed to the repository until OnDestroy, so it follows
            // interfaces that appear or disappear for its target.
            _functionalInterfaceRepository.InterfaceAdded += InterfaceAdded;
            _functionalInterfaceRepository.InterfaceRemoved += InterfaceRemoved;
        }
        #region target functional interface handling

        /// <summary>
        /// Gets the currently used functional interface.
        /// </summary>
        protected TInterface CurrentInterface => (TInterface)_currentInterface;

        /// <summary>
        /// Called when runtime block is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            var connectedInterface = _currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectedInterface != null)
                connectedInterface.IsConnectedChanged -= IsConnectedChanged;
            _functionalInterfaceRepository.InterfaceAdded -= InterfaceAdded;
            _functionalInterfaceRepository.InterfaceRemoved -= InterfaceRemoved;
        }

        /// <summary>
        /// Sets a new functional interface.
        /// </summary>
        /// <param name="newInterface">The new interface.</param>
        protected void SetNewInterface(TInterface newInterface)
        {
            // The connection handler moves from the previous live interface to the new one, so at
            // most one live interface reports to this block. Null is a valid argument and only
            // detaches.
            var connectedInterface = _currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectedInterface != null)
                connectedInterface.IsConnectedChanged -= IsConnectedChanged;

            _currentInterface = newInterface;
            connectedInterface = _currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectedInterface != null)
                connectedInterface.IsConnectedChanged += IsConnectedChanged;
        }
        /// <summary>
        /// Called when [connect functional interface].
        /// </summary>
        /// <param name="newInterface">The new interface.</param>
        protected virtual void OnConnectFunctionalInterface(TInterface newInterface)
        {
        }
        /// <summary>
        /// Called when [disconnect functional interface].
        /// </summary>
        /// <param name="oldInterface">The old interface.</param>
        protected virtual void OnDisconnectFunctionalInterface(TInterface oldInterface)
        {
        }
        /// <summary>
        /// Called when [live device offline].
        /// </summary>
        /// <param name="offlineInterface">The offline interface.</param>
        protected virtual void OnLiveDeviceOffline(TInterface offlineInterface)
        {
        }
        /// <summary>
        /// Called when [live device online].
        /// </summary>
        /// <param name="onlineInterface">The online interface.</param>
        protected virtual void OnLiveDeviceOnline(TInterface onlineInterface)
        {
        }
        /// <summary>
        /// Interfaces the added.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueEventArgs{TInterface}"/> instance containing the event data.</param>
        private void InterfaceAdded(object sender, ValueEventArgs<TInterface> e)
        {
            // Interfaces of other devices are ignored; only an interface whose device ID text
            // equals TargetId becomes current.
            if (((IAttributedElement) e.Value.Device).ID.ToString() != TargetId) return;
            _currentInterface = e.Value;
            var connectedInterface = _currentInterface.LiveInterface as IConnectionBasedLiveInterface;
            if (connectedInterface != null)
                connectedInterface.IsConnectedChanged += IsConnectedChanged;
            // CurrentInterface casts the stored interface, so it already holds the new value when
            // subclasses receive it.
            OnConnectFunctionalInterface(CurrentInterface);
        }

        /// <summary>
        /// Handles the InterfaceRemoved event of the _functionalInterfaceRepository control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ValueEventArgs{TInterface}"/> instance containing the event data.</param>
        private void InterfaceRemoved(object sender, ValueEventArgs<TInterface> e)
        {
            // Comparison is by reference; a removed interface that is not the current one has no
            // effect.
            if (!ReferenceEquals(e.Value, _currentInterface)) return;
            var connectedInterface = _currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectedInterface != null)
                connectedInterface.IsConnectedChanged -= IsConnectedChanged;
            // The field is cleared before the subclass hook runs, so the hook gets the removed
            // interface only through its parameter.
            _currentInterface = null;
            OnDisconnectFunctionalInterface(e.Value);
        }

        private void IsConnectedChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<bool> e)
        {
            // Online and offline hooks receive whatever interface is current when the event
            // arrives, which can be null.
            if (e.NewValue)
            {
                OnLiveDeviceOnline(CurrentInterface);
                return;
            }
            OnLiveDeviceOffline(CurrentInterface);
        }
        #endregion
    }
}
