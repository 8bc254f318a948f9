/*
 * Wraps a bus together with its name as read at construction, so ValueAsString and ToString keep
 * returning that name even if the bus is renamed later.
 */
namespace Sympholight.PropertyEditor.SystemModel
{
    using System;

    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices;

    /// <summary>
    /// This class holds the current value of the BusNameAccessor
    /// </summary>
    public class BusValueAccessorSpec
    {
        private readonly string nameFilledFromDevice;

        public IBus Bus;

        public BusValueAccessorSpec(IBus bus)
        {
            if (bus == null)
            {
                throw new ArgumentNullException(nameof(bus));
            }

            Bus = bus;
            this.nameFilledFromDevice = this.Bus.Name;
        }

        public string ValueAsString
        {
            get
            {
                return this.nameFilledFromDevice;
            }
        }

        public override string ToString()
        {
            return this.ValueAsString;
        }

        public bool RepresentationEquals(BusValueAccessorSpec other)
        {
            // Specs match by bus ID alone, even when their stored names differ.
            return other != null && this.Bus.ID == other.Bus.ID;
        }
    }
}
