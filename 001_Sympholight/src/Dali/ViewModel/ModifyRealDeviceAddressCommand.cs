/*
 * Command that asks the external DALI manager to move a device on a line and protocol from its
 * current short address to a new one. The instance number passed to the base is 0, and CanExecute
 * always returns true.
 */
using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

// ReSharper disable VirtualMemberCallInConstructor

// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    public class ModifyRealDeviceAddressCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        private readonly byte _newShortAddress;

        public ModifyRealDeviceAddressCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress, byte newShortAddress)
            : base(extDaliManger, lineId, protocolType, shortAddress, 0)
        {
            _newShortAddress = newShortAddress;
        }

        public void Execute()
        {
            _extDaliManger.ModifyDeviceShortAddress(_lineId, _protocolType, _shortAddress, _newShortAddress);
        }

        public bool CanExecute()
        {
            return true;
        }
    }

}
