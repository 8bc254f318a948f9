using System;
using Torverex.Devices.Arrangement;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// A chain of devices wired one after the other in a layout; the wires follow each other from
    /// <see cref="StartWire"/> through <see cref="Wire.Next"/>.
    /// </summary>
    public interface IChain
    {
        Guid ID { get; }

        Layout Layout { get; }

        Wire StartWire { get; }
    }
}
