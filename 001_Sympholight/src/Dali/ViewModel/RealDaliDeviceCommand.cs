/*
 * Extends the manager-holding base with the line id, protocol type, short address and instance
 * number that identify one device. The values are fixed at construction and read by subclasses.
 * The instance number defaults to 255 when omitted.
 */
using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    public class RealDaliDeviceCommand : RealDaliCommand
    {
        protected readonly Guid _lineId;
        protected readonly DaliProtocolType _protocolType;
        protected readonly byte _shortAddress;
        protected readonly byte _instanceNo;

        public RealDaliDeviceCommand(ExternalDaliManager extDaliManger, Guid lineId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo = 255)
            : base(extDaliManger)
        {
            _lineId = lineId;
            _protocolType = protocolType;
            _shortAddress = shortAddress;
            _instanceNo = instanceNo;
        }
    }
}
