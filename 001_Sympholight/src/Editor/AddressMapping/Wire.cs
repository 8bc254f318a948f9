using System;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// A wire from the output of one device (source) to the input of the next device (target) of a
    /// chain.
    /// </summary>
    public sealed class Wire
    {
        internal Wire(Guid id, Guid sourceId, Guid targetId, SystemDeviceAccessor sourceAccessor, SystemDeviceAccessor targetAccessor)
        {
            ID = id;
            SourceID = sourceId;
            TargetID = targetId;
            SourceAccessor = sourceAccessor;
            TargetAccessor = targetAccessor;
        }

        public Guid ID { get; }

        public Guid SourceID { get; }

        public Guid TargetID { get; }

        /// <summary>
        /// The address access of the source device; null when it has no DMX input.
        /// </summary>
        public SystemDeviceAccessor SourceAccessor { get; }

        /// <summary>
        /// The address access of the target device; null when it has no DMX input.
        /// </summary>
        public SystemDeviceAccessor TargetAccessor { get; }

        public IChain Chain { get; internal set; }

        public Guid ChainID => Chain?.ID ?? Guid.Empty;

        /// <summary>
        /// The wire leaving the target device, or null at the end of the chain.
        /// </summary>
        public Wire Next { get; internal set; }
    }
}
