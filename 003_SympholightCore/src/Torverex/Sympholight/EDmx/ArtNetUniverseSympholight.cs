using Torverex.DistributedData;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The mapping of an Art-Net universe to a DMX universe of the show.
    /// </summary>
    public sealed class ArtNetUniverseSympholight : EDmxUniverseSympholight
    {
        public ArtNetUniverseSympholight(DistributedRepository owner, string type, string identifier)
            : base(owner, type, identifier)
        {
        }
    }
}
