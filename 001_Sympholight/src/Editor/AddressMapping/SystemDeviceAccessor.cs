/*
 * Abstract base that wraps one ISystemDevice and keeps its ID. It leaves bus assignment, position
 * on the bus, start address and the auto-addressing steps to subclasses. InterfaceType can be set
 * only by subclasses.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Sympholight.Editor.AddressMapping
{
    public abstract class SystemDeviceAccessor
    {
        public readonly System.Guid ID;
        private readonly ISystemDevice device;
        private IBusInterfaceType interfaceType;

        /// <summary>
        /// device is dereferenced here, so a null device throws at construction.
        /// </summary>
        protected SystemDeviceAccessor(ISystemDevice device)
        {
            this.device = device;
            ID = device.ID;
        }

        public abstract float PositionOnBus { get; }

        public abstract IBus Bus { get; set; }
        public abstract int StartAddress { get; set; }
        public ISystemDevice Device => device;

        public abstract void PrepareAutoAddress(
            List<System.Guid> sortedDeviceList,
            List<System.Guid> desiredBusIds,
            bool forcePreparation = false,
            int? startAddress = null,
            System.Guid? desiredStartBusId = null
        );

        public abstract void AutoAddress(SystemDeviceAccessor previousAccessor);

        public abstract void ClearAddress();

        public IBusInterfaceType InterfaceType
        {
            get => interfaceType;
            // Until a subclass sets it, InterfaceType stays null.
            protected set => interfaceType = value;
        }
    }
}
