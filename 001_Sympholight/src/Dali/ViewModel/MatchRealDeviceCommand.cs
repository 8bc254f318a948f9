/*
 * Command that hands a system device and a live DALI device to the external DALI manager for
 * matching. The target is named by these two objects, so the base class gets Guid.Empty as line,
 * DaliProtocolType.None, and 255 for address and instance. Execute reads none of those values.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

// ReSharper disable VirtualMemberCallInConstructor

// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    public class MatchRealDeviceCommand : RealDaliDeviceCommand, IRealDaliCommand
    {
        private readonly ISystemDevice _systemDevice;
        private readonly ILiveDaliDevice _liveDaliDevice;

        public MatchRealDeviceCommand(
            ExternalDaliManager extDaliManger,
            ISystemDevice systemDevice,
            ILiveDaliDevice liveDaliDevice)
            : base(extDaliManger, Guid.Empty, DaliProtocolType.None, 255, 255)
        {
            _systemDevice = systemDevice;
            _liveDaliDevice = liveDaliDevice;
        }

        public void Execute()
        {
            _extDaliManger.MatchDevice(_systemDevice, _liveDaliDevice);
        }

        public bool CanExecute()
        {
            return true;
        }
    }
}
