/*
 * Wraps four single actions on a real DALI device as command objects that a caller builds and then
 * runs through Execute. Each command hands its call to an ExternalDaliManager, using the line id,
 * protocol type and short address kept in the shared RealDaliDeviceCommand base. Remove, rescan
 * and reset give the base 0xFF as the instance number, and their manager calls never read it.
 * Unmatch takes its instance number from the caller. Every CanExecute returns true.
 */
using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

namespace Sympholight.Dali.ViewModel
{
    public class RemoveRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        /// <summary>
        /// The 0xFF only fills the base's instance-number slot, because Execute here passes no
        /// instance number to the manager.
        /// </summary>
        public RemoveRealDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress)
            :base(extDaliManger, lineId, protocolType, shortAddress, (byte)0xFF)
        {
        }

        public void Execute()
        {
            _extDaliManger.RemoveRealDevice(_lineId, _protocolType, _shortAddress);
        }

        /// <summary>
        /// No precondition is checked, so the command counts as runnable whenever it exists.
        /// </summary>
        public bool CanExecute()
        {
            return true;
        }
    }

    public class RescanRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        public RescanRealDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress)
            : base(extDaliManger, lineId, protocolType, shortAddress, (byte)0xFF)
        {
        }

        public void Execute()
        {
            _extDaliManger.RescanDevice(_lineId, _protocolType, _shortAddress);
        }

        public bool CanExecute()
        {
            return true;
        }
    }

    public class ResetRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        public ResetRealDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress)
            : base(extDaliManger, lineId, protocolType, shortAddress, (byte)0xFF)
        {
        }

        public void Execute()
        {
            _extDaliManger.ResetDevice(_lineId, _protocolType, _shortAddress);
        }

        public bool CanExecute()
        {
            return true;
        }
    }
    
    public class UnMatchRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        /// <summary>
        /// Unlike the other three commands, the caller's instance number reaches the manager call
        /// in Execute.
        /// </summary>
        public UnMatchRealDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo)
            : base(extDaliManger, lineId, protocolType, shortAddress, instanceNo)
        {
        }

        public void Execute()
        {
            // The trailing true is passed unchanged, and its effect is decided inside
            // UnMatchDevicesByDaliAddress.
            _extDaliManger.UnMatchDevicesByDaliAddress(_lineId, _protocolType, _shortAddress, _instanceNo, true);
        }

        public bool CanExecute()
        {
            return true;
        }
    }
}
