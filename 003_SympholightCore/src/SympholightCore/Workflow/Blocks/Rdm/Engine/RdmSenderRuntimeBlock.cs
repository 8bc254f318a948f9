/*
 * Runtime side of the RDM sender block. Each block property change is cached into a field: the
 * target mode, the device id, the controller id, the port index and a sub-device flag. A run
 * triggered by a data port carrying an IRdmCommand sends that command through the IRdm service.
 * Depending on the target mode, the command goes to one port, to one controller, or to every
 * controller. The device id is passed along with every send.
 */
using Torverex.Contracts.Rdm;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Rdm.Engine
{
    internal sealed class RdmSenderRuntimeBlock : RuntimeBlock
    {
        private readonly IRdmCommandBuilder _rdmCommandBuilder;
        private readonly IRdm _rdm;
        private RdmSenderBlockTarget _senderBlockTarget;
        private IRdmDeviceId _rdmDeviceId;
        /// <summary>
        /// Holds the Guid taken from ControllerProperty; it identifies the controller both for
        /// single-port sends and for controller-wide sends.
        /// </summary>
        private Guid _portId;
        private int _portIndex;
        private bool _isSubDeviceIndexToBeIncremented;

        public RdmSenderRuntimeBlock(
            RuntimeWorkflowModel runtimeWorkflowModel,
            INotifyInitialized notifyInitialized,
            IBlockType manufacturedType,
            Guid id,
            object userData,
            WorkflowScheduleModes scheduleMode,
            Guid runtimeBlockIdentifier,
            IRdmCommandBuilder rdmCommandBuilder,
            IRdm rdm)
            : base(runtimeWorkflowModel, notifyInitialized, manufacturedType, id, userData, scheduleMode, runtimeBlockIdentifier)
        {
            _rdmCommandBuilder = rdmCommandBuilder;
            _rdm = rdm;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Descriptors are matched by reference, so only the exact descriptor instances of the
            // block type are recognized.
            if (ReferenceEquals(property.Descriptor, A.RdmSenderBlockType.TargetProperty))
            {
                _senderBlockTarget = (RdmSenderBlockTarget) property.Value;
            }
            else if (ReferenceEquals(property.Descriptor, A.RdmSenderBlockType.DeviceIdProperty))
            {
                // When parsing fails the device id becomes null, and later sends pass null as the
                // device target.
                if (RdmDeviceIdWrapper.TryParse(property.Value as string, out var rdmDeviceIdWrapper))
                {
                    var rdmIdentifier = rdmDeviceIdWrapper.RdmIdentifier;
                    // Copies the parsed identifiers into the private holder that implements
                    // IRdmDeviceId.
                    _rdmDeviceId = new RdmDeviceIdCommandTarget
                    {
                        DeviceId = rdmIdentifier.RdmUniqueId.DeviceId,
                        ManufacturerId = rdmIdentifier.RdmUniqueId.ManufacturerId,
                        SubDeviceIndex = rdmIdentifier.SubDeviceIndex
                    };
                }
                else
                {
                    _rdmDeviceId = null;
                }
            }
            else if (ReferenceEquals(property.Descriptor, A.RdmSenderBlockType.ControllerProperty))
            {
                _portId = ((Torverex.Base.Data.GuidDescriptionPair) property.Value).Id;
            }
            else if (ReferenceEquals(property.Descriptor, A.RdmSenderBlockType.PortProperty))
            {
                // The index is stored before the range check, so an out-of-range value stays in
                // the field after the exception is thrown; SendToSpecificPort repeats the check
                // for this reason.
                _portIndex = ((Torverex.Base.Data.IndexDescriptionPair) property.Value).Index;
                if (_portIndex < 0 || _portIndex > byte.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("value", "PortIndex needs to be in the range from [0..255]");
                }
            }
            else if (ReferenceEquals(property.Descriptor, GeneralBlockDescriptors.IsRdmSubDeviceIndexToBeIncremented))
            {
                _isSubDeviceIndexToBeIncremented = (bool) property.Value;
            }
        }

        /// <summary>
        /// Returns true when nothing needs sending or a send succeeds, and false when a command or
        /// target cannot be used; it never waits for other blocks.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // Only a command arriving at the input is sent; any other run sends nothing.
            if (!(initiator is RuntimeDataPort<object> commandPort))
            {
                return true;
            }

            // A value that is not an IRdmCommand, including null, makes the run fail.
            if (!(commandPort.CurrentValue is IRdmCommand rdmCommand))
            {
                return false;
            }

            switch (_senderBlockTarget)
            {
                case RdmSenderBlockTarget.SinglePort:
                    return SendToSpecificPort(rdmCommand);
                case RdmSenderBlockTarget.ControllerPorts:
                    return SendToSpecificController(rdmCommand);
                // Any target value other than the two named cases sends to every controller.
                default:
                    return SendToAllController(rdmCommand);
            }
        }

        /// <summary>
        /// Settable holder for the manufacturer id, device id and sub-device index.
        /// </summary>
        private sealed class RdmDeviceIdCommandTarget : IRdmDeviceId
        {
            public ushort ManufacturerId { get; set; }
            public uint DeviceId { get; set; }
            public ushort SubDeviceIndex { get; set; }
        }

        private bool SendToSpecificPort(IRdmCommand rdmCommand)
        {
            if (_portIndex < 0 || _portIndex > byte.MaxValue)
            {
                return false;
            }

            // The byte cast is lossless after the range check; for example, index 255 stays 255.
            var portById = _rdm.GetPortById(_portId, (byte) _portIndex);

            if (portById == null)
            {
                return false;
            }

            // Only InvalidOperationException is reported through the notifier and turned into
            // false; any other exception propagates to the caller.
            try
            {
                portById.Send(rdmCommand, _rdmDeviceId);
            }
            catch (InvalidOperationException exc)
            {
                _notifier.Error("RDM Sender (" + DisplayName + ") exception: " + exc.Message);
                return false;
            }

            return true;
        }

        private bool SendToSpecificController(IRdmCommand rdmCommand)
        {
            // Returns false when no controller matches the cached Guid; exceptions from Send are
            // not caught here.
            var rdmController = _rdm.GetControllerById(_portId);
            if (rdmController == null)
            {
                return false;
            }

            rdmController.Send(rdmCommand, _rdmDeviceId);
            return true;
        }

        /// <summary>
        /// Returns true even when there are no controllers, and an exception from one controller
        /// stops the sends to the rest.
        /// </summary>
        private bool SendToAllController(IRdmCommand rdmCommand)
        {
            var controllers = _rdm.Controllers;
            foreach (var controller in controllers)
            {
                controller.Send(rdmCommand, _rdmDeviceId);
            }

            return true;
        }
    }
}
