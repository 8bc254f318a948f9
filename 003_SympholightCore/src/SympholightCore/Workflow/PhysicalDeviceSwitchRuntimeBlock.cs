/*
 * Extends the live device switch with a bound functional interface of type T. Subclasses set the
 * binding through SetInterface. The repository's add event also sets it when the added interface's
 * device ID string equals TargetId, and the binding is cleared when the repository removes that
 * same instance. While the bound interface's live interface is connection-based, its
 * IsConnectedChanged event is routed to the OnInterfaceConnected and OnInterfaceDisconnected
 * hooks, and OnInterfaceAdded and OnInterfaceRemoved follow the repository events. OnDestroy
 * detaches the connection handler and the repository subscriptions after the base class has
 * released the device.
 */
using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
    internal abstract class PhysicalDeviceSwitchRuntimeBlock<T> : LiveDeviceSwitchRuntimeBlock
        where T : IFunctionalInterface
    {
        protected readonly FunctionalInterfaceProvider m_functionalInterfaceProvider;
        protected readonly IFunctionalInterfaceRepository<T> m_functionalInterfaceRepository;
        /// <summary>
        /// Current binding, stored untyped and cast by Interface. While it is set, the
        /// IsConnectedChanged handler is attached to its live interface when that live interface is
        /// connection-based.
        /// </summary>
        private IFunctionalInterface m_sourceInterface;

        protected PhysicalDeviceSwitchRuntimeBlock(RuntimeWorkflowModel parent,
                                                   INotifyInitialized lifecycle,
                                                   IBlockType blockType,
                                                   IDevicesManager devicesManager,
                                                   FunctionalInterfaceProvider functionalInterfaceProvider,
                                                   IFunctionalInterfaceRepository<T> functionalInterfaceRepository,
                                                   Guid id,
                                                   object tag,
                                                   WorkflowScheduleModes scheduleModes,
                                                   Guid executionOrderPosition,
                                                   Guid originalExecutionOrderPosition)
            : base(parent, lifecycle, blockType, devicesManager, id, tag, scheduleModes, executionOrderPosition, originalExecutionOrderPosition)
        {
            if (functionalInterfaceProvider == null) throw new ArgumentNullException(nameof(functionalInterfaceProvider));
            if (functionalInterfaceRepository == null) throw new ArgumentNullException(nameof(functionalInterfaceRepository));

            this.m_functionalInterfaceProvider = functionalInterfaceProvider;
            this.m_functionalInterfaceRepository = functionalInterfaceRepository;

            // Subscribed for the block's lifetime and removed in OnDestroy.
            this.m_functionalInterfaceRepository.InterfaceAdded += this.OnInterfacesAdded;
            this.m_functionalInterfaceRepository.InterfaceRemoved += this.OnInterfacesRemoved;
        }

        protected T Interface => (T)this.m_sourceInterface;

        protected override void OnDestroy()
        {
            // The base teardown runs first, and clearing SourceDevice there may already unbind the
            // interface through subclass hooks, leaving nothing to detach here.
            base.OnDestroy();

            // Remove event handler for connection-based LiveInterfaces
            var connectionBasedLiveInterface = this.m_sourceInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectionBasedLiveInterface != null)
            {
                connectionBasedLiveInterface.IsConnectedChanged -= this.OnIsConnectedChanged;
            }

            this.m_functionalInterfaceRepository.InterfaceAdded -= this.OnInterfacesAdded;
            this.m_functionalInterfaceRepository.InterfaceRemoved -= this.OnInterfacesRemoved;
        }

        /// <summary>
        /// Detaches the connection handler from the old binding before storing the new one and
        /// attaches it afterwards, so the handler follows the binding. Passing null just unbinds,
        /// and passing the current interface detaches and then reattaches.
        /// </summary>
        protected void SetInterface(T targetInterface)
        {
            // Remove event handler for connection-based LiveInterfaces
            var connectionBasedLiveInterface = this.m_sourceInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectionBasedLiveInterface != null)
            {
                connectionBasedLiveInterface.IsConnectedChanged -= this.OnIsConnectedChanged;
            }

            this.m_sourceInterface = targetInterface;

            // Add event handler for connection-based LiveInterfaces
            connectionBasedLiveInterface = this.m_sourceInterface?.LiveInterface as IConnectionBasedLiveInterface;
            if (connectionBasedLiveInterface != null)
            {
                connectionBasedLiveInterface.IsConnectedChanged += this.OnIsConnectedChanged;
            }
        }

        private void OnInterfacesAdded(object sender, ValueEventArgs<T> e)
        {
            // Matches the string form of the interface's device ID against TargetId. On a match
            // the interface is stored and its connection handler attached, and only then is the
            // subclass hook called.
            if (e.Value.Device.ID.ToString() == this.TargetId)
            {
                this.m_sourceInterface = e.Value;

                // Add event handler for connection-based LiveInterfaces
                var connectionBasedLiveInterface = this.m_sourceInterface.LiveInterface as IConnectionBasedLiveInterface;
                if (connectionBasedLiveInterface != null)
                {
                    connectionBasedLiveInterface.IsConnectedChanged += this.OnIsConnectedChanged;
                }

                this.OnInterfaceAdded(Interface);
            }
        }

        private void OnInterfacesRemoved(object sender, ValueEventArgs<T> e)
        {
            // Compared by reference, so only removal of the bound instance clears the binding. The
            // field is cleared before OnInterfaceRemoved runs, so Interface is null inside that
            // hook and the removed interface arrives only as its argument.
            if (ReferenceEquals(e.Value, this.m_sourceInterface))
            {
                // Remove event handler for connection-based LiveInterfaces
                var connectionBasedLiveInterface = this.m_sourceInterface?.LiveInterface as IConnectionBasedLiveInterface;
                if (connectionBasedLiveInterface != null)
                {
                    connectionBasedLiveInterface.IsConnectedChanged -= this.OnIsConnectedChanged;
                }

                this.m_sourceInterface = null;

                this.OnInterfaceRemoved(e.Value);
            }
        }

        protected virtual void OnInterfaceAdded(T targetInterface)
        {
            // Do Nothing
        }

        protected virtual void OnInterfaceRemoved(T targetInterface)
        {
            // Do Nothing
        }

        protected virtual void OnInterfaceConnected(T targetInterface)
        {
            // Do Nothing
        }

        protected virtual void OnInterfaceDisconnected(T targetInterface)
        {
            // Do Nothing
        }

        /// <summary>
        /// The hooks get the current binding from Interface, not from the event's sender.
        /// </summary>
        private void OnIsConnectedChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                this.OnInterfaceConnected(Interface);
            }
            else
            {
                this.OnInterfaceDisconnected(Interface);
            }
        }
    }
}
