/*
 * Provides the shared wiring for DALI blocks that react to input signals addressed to one group.
 * It subscribes to the DeviceInputSignal event of the line engine that serves the connected live
 * DALI device. Each incoming signal is checked against the stored group id, and matching signals
 * go to an abstract handler chosen by protocol. The group id starts as the constructor's target id
 * and is replaced whenever the target changes. Subscriptions are refreshed on connection or target
 * changes and removed on destroy, and every subscribe removes the handler first so that repeated
 * connects leave one handler per engine.
 */
using System;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace SympholightCore.Workflow.Blocks.DaliGroup.Model
{
    /// <summary>
    /// Base class for all Dali blocks that work with groups.
    /// </summary>
    internal abstract class DaliGroupInputRuntimeBlock : DaliRuntimeBlock
    {
        #region Private members

        private readonly ExternalDaliManager m_externalDaliManager;
        /// <summary>
        /// Incoming signals are compared with this id, and Guid.Empty means no group is targeted.
        /// OnTargetIdChanged reassigns it.
        /// </summary>
        private Guid m_daliGroupId;

        #endregion


        #region Constructor

        protected DaliGroupInputRuntimeBlock( RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized aNotifyScheduleParentInitialized,
                               IBlockType aBlockType,
                               IDevicesManager devicesManager,
                               ExternalDaliManager externalDaliManager,
                               Guid aCreatingBlockInstanceRef, object aState, WorkflowScheduleModes aMode,
                               Guid aOriginalBlockInstanceRef, Guid aTargetId )
            : base( runtimeWorkflowModel, aNotifyScheduleParentInitialized, aBlockType, devicesManager,
                        aCreatingBlockInstanceRef, aState, aMode, aOriginalBlockInstanceRef, aTargetId )
        {
            if ( externalDaliManager == null ) throw new System.ArgumentNullException( "aExternalDaliManager" );

            m_daliGroupId = aTargetId;

            m_externalDaliManager = externalDaliManager;

            // Subscribes at once if a supported live DALI device is already connected. Otherwise
            // nothing is attached until a connection or target change.
            ConnectSignalHandler();
        }

        #endregion


        #region Overrides of Workflow

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Runs after the base cleanup, so the line engine stops calling this block's handler
            // once the block is destroyed.
            DisconnectSignalHandler();
        }

        #endregion


        #region Overrides of DaliRuntimeBlock

        /// <summary>
        /// Drops and re-adds the subscription for whichever device ConnectedDevice reports at this
        /// moment.
        /// </summary>
        protected override void OnConnectChanged( Torverex.Devices.Contracts.Internal.DeviceManagement.IManagedDevice aOldConnectedDevice, Torverex.Devices.Contracts.Internal.DeviceManagement.IManagedDevice aNewConnectedDevice )
        {
            DisconnectSignalHandler();
            ConnectSignalHandler();
        }

        protected override void OnTargetIdChanged( string newTargetId, string oldTargetId )
        {
            // The handler is detached from the engine of the current connection before the target
            // is updated. If the new target is empty, the handler stays detached.
            DisconnectSignalHandler();

            base.OnTargetIdChanged( newTargetId, oldTargetId );

            // Examples: null or "" gives Guid.Empty, and a Guid string gives that group id. Any
            // other text makes the Guid constructor throw FormatException.
            m_daliGroupId = string.IsNullOrEmpty( newTargetId ) ? Guid.Empty : new Guid( newTargetId );

            if ( m_daliGroupId != Guid.Empty )
            {
                ConnectSignalHandler();
            }
        }

        /// <summary>
        /// Subscribes only when the connected live device is a DALI device whose type the subclass
        /// accepts through SupportsDeviceType. A missing connection or a device of another type
        /// leaves the block unsubscribed.
        /// </summary>
        protected void ConnectSignalHandler()
        {
            var liveDevice = ConnectedDevice?.LiveDevice as ILiveDaliDevice;
            if ( liveDevice != null && SupportsDeviceType( liveDevice.Type ) )
            {
                ConnectSignalHandler( liveDevice );
            }
        }

        protected void ConnectSignalHandler( ILiveDaliDevice liveDevice )
        {
            // The engine is found by the device's LineEngineId. A null manager or an unknown
            // engine id subscribes nothing.
            var lineEngine = m_externalDaliManager?.GetDaliLineEngine( liveDevice.Identifier.LineEngineId );
            if ( lineEngine != null )
            {
                // Removing before adding keeps a single handler of this block on the engine,
                // however often connect runs.
                lineEngine.DeviceInputSignal -= OnDaliDeviceInputSignal;
                lineEngine.DeviceInputSignal += OnDaliDeviceInputSignal;
            }
        }

        /// <summary>
        /// Unlike connect, this path skips the SupportsDeviceType check. It detaches from the
        /// engine of any connected live DALI device.
        /// </summary>
        protected void DisconnectSignalHandler()
        {
            if ( m_externalDaliManager != null )
            {
                var liveDevice = ConnectedDevice?.LiveDevice as ILiveDaliDevice;
                if ( liveDevice != null )
                {
                    var lineEngine = m_externalDaliManager.GetDaliLineEngine( liveDevice.Identifier.LineEngineId );
                    if ( lineEngine != null )
                    {
                        lineEngine.DeviceInputSignal -= OnDaliDeviceInputSignal;
                    }
                }
            }
        }

        /// <summary>
        /// This live-device overload only subscribes. A double attach cannot happen here because
        /// ConnectSignalHandler removes the handler before adding it.
        /// </summary>
        protected override void OnConnectChanged( ILiveDevice aOldConnectedDevice, ILiveDevice aNewConnectedDevice )
        {
            ConnectSignalHandler();
        }

        /// <summary>
        /// Dispatches by protocol. OSM signals match on DeviceId and standard signals match on
        /// InstanceId, each compared with the group id. Signals of other protocols, with an
        /// unexpected args type, or for other groups are dropped.
        /// </summary>
        private void OnDaliDeviceInputSignal( object sender, DaliInputSignalEventArgs e )
        {
            switch ( e.ProtocolType )
            {
            case DaliProtocolType.Osm:
            {
                var signalArg = e as DaliOsmInputSignalEventArgs;
                if ( signalArg != null && e.DeviceId == m_daliGroupId )
                {
                    HandleDaliOsmInputSignal( signalArg );
                }

                break;
            }
            case DaliProtocolType.Std:
            {
                    var signalArg = e as DaliStdInputSignalEventArgs;
                    if ( signalArg != null && signalArg.InstanceId == m_daliGroupId )
                    {
                        HandleDaliStdInputSignal( signalArg );
                    }

                break;
            }
            }
        }

        #endregion

        /// <summary>
        /// Decides which connected device types allow a subscription. Only the parameterless
        /// ConnectSignalHandler consults it.
        /// </summary>
        public abstract bool SupportsDeviceType(ISystemDeviceType deviceType);

        /// <summary>
        /// Called only for OSM signals whose DeviceId equals the current group id.
        /// </summary>
        protected abstract void HandleDaliOsmInputSignal(DaliOsmInputSignalEventArgs e);

        /// <summary>
        /// Called only for standard-protocol signals whose InstanceId equals the current group id.
        /// </summary>
        protected abstract void HandleDaliStdInputSignal(DaliStdInputSignalEventArgs e);
    }
}
