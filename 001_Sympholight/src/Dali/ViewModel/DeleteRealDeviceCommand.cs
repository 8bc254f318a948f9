/*
 * Command that asks the external DALI manager to delete the device at a given short address on a
 * given line and protocol. It passes 255 as the instance number, and CanExecute always returns
 * true.
 */
using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

// ReSharper disable VirtualMemberCallInConstructor

// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    public class DeleteRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        public DeleteRealDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress)
            : base(extDaliManger, lineId, protocolType, shortAddress, 255)
        {
        }

        public void Execute()
        {
            _extDaliManger.DeleteDeviceShortAddress(_lineId, _protocolType, _shortAddress);
        }

        public bool CanExecute()
        {
            return true;
        }
    }
}
