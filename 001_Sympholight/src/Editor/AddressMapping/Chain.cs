using System;
using Torverex.Devices.Arrangement;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// The wire model's chain: the layout it is drawn in and its first wire.
    /// </summary>
    internal sealed class Chain : IChain
    {
        public Chain(Guid id, Layout layout)
        {
            ID = id;
            Layout = layout;
        }

        public Guid ID { get; }

        public Layout Layout { get; }

        public Wire StartWire { get; internal set; }
    }
}
