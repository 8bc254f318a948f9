namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Names of the show settings that hold the universe sizes used when a DMX line changes its
    /// protocol.
    /// </summary>
    internal static class BusValues
    {
        /// <summary>
        /// Channels of a universe of a line that sends plain DMX (Art-Net).
        /// </summary>
        public const string ArtMaxCapacity = nameof(ArtMaxCapacity);

        /// <summary>
        /// Channels of a universe of a line that sends EPIX (sACN).
        /// </summary>
        public const string SacnMaxCapacity = nameof(SacnMaxCapacity);
    }
}
