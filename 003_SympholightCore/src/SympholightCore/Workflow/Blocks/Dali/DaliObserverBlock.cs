/*
 * Declares the static descriptors of the DALI observer block: its block type, the observed target
 * and state filter properties, and its output ports. The state type property selects which state
 * to watch, and the info, warning and error properties each narrow one state to a sub-state. Every
 * filter defaults to its None member, which the runtime observer treats as accepting everything at
 * that level. The trigger port fires on a new report, and the three string ports carry the device
 * name, state and sub-state text.
 */
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.Arrangement;
using Torverex.Sympholight.Workflow.Model;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Blocks.Data;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dali;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Descriptors of the block that observes DALI device states.
    /// </summary>
    internal static class DaliObserverBlock
    {
        /// <summary>
        /// Notes that the DALI device level has changed
        /// </summary>
        internal static readonly IBlockType RealBlockType = new BlockTypeModel();

        /// <summary>
        /// Chooses whether a single DALI device or an observed device set is watched; defaults to
        /// None.
        /// </summary>
        internal static readonly DaliObserverBlockTargetDescriptor PropertyDaliObserverBlockTargetType = new DaliObserverBlockTargetDescriptor("DaliObserverBlockTargetType", "DaliObserverBlockTargetType",
            DaliObserverBlockTarget.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DaliObserverBlockTargetType"), PackManager.GetStringToken("DaliObserverBlockTargetDescription"));

        /// <summary>
        /// With the default None, every state change from any device passes the filter.
        /// </summary>
        internal static readonly EnumBlockPropertyDescriptor<DaliDeviceStateEventArgs.DeviceStateType> PropertyDaliStateType = new EnumBlockPropertyDescriptor<DaliDeviceStateEventArgs.DeviceStateType>(
        "DaliStateType", "DaliStateType", DaliDeviceStateEventArgs.DeviceStateType.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DaliStateType"),
        PackManager.GetStringToken("DaliStateTypeDescription"));

        /// <summary>
        /// Applies only when the state type is the info state; None accepts every connection state.
        /// </summary>
        internal static readonly EnumBlockPropertyDescriptor<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType> PropertyDaliInfoStateType = new EnumBlockPropertyDescriptor<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>(
        "DaliInfoStateType", "DaliInfoStateType", DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DaliInfoStateType"),
        PackManager.GetStringToken("DaliInfoStateTypeDescription"));

        /// <summary>
        /// Applies only when the state type is the warning state; None accepts every warning.
        /// </summary>
        internal static readonly EnumBlockPropertyDescriptor<DaliDeviceWarningStateEventArgs.DeviceStateWarningType> PropertyDaliWarningStateType = new EnumBlockPropertyDescriptor<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>(
        "DaliWarningStateType", "DaliWarningStateType", DaliDeviceWarningStateEventArgs.DeviceStateWarningType.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DaliWarningStateType"),
        PackManager.GetStringToken("DaliWarningStateTypeDescription"));

        /// <summary>
        /// Applies only when the state type is the error state; None accepts every error.
        /// </summary>
        internal static readonly EnumBlockPropertyDescriptor<DaliDeviceErrorStateEventArgs.DeviceStateErrorType> PropertyDaliErrorStateType = new EnumBlockPropertyDescriptor<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>(
        "DaliErrorStateType", "DaliErrorStateType", DaliDeviceErrorStateEventArgs.DeviceStateErrorType.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DaliErrorStateType"),
        PackManager.GetStringToken("DaliErrorStateTypeDescription"));

        /// <summary>
        /// The second argument is the literal text PropertyDaliTriggerOut, produced by nameof.
        /// </summary>
        internal static readonly BoolPortDescriptor PropertyDaliTriggerOut = new BoolPortDescriptor("DALIObserverTrigger", nameof(DaliObserverBlockType.PropertyDaliTriggerOut), PortDirection.Out, AllowedPortModes.Active);
        /// <summary>
        /// The nameof arguments make each port's two identifiers equal to its field name.
        /// </summary>
        internal static readonly StringPortDescriptor PortName = new StringPortDescriptor(nameof(PortName), nameof(PortName), PortDirection.Out, AllowedPortModes.Active);
        internal static readonly StringPortDescriptor PortStateType = new StringPortDescriptor(nameof(PortStateType), nameof(PortStateType), PortDirection.Out, AllowedPortModes.Active);
        internal static readonly StringPortDescriptor PortSubState = new StringPortDescriptor(nameof(PortSubState), nameof(PortSubState), PortDirection.Out, AllowedPortModes.Active);


    }
}
