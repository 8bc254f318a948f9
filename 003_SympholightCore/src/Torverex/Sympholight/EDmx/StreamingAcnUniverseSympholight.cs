using Torverex.DistributedData;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The mapping of an sACN (E1.31) universe to a DMX universe of the show.
    /// </summary>
    public sealed class StreamingAcnUniverseSympholight : EDmxUniverseSympholight
    {
        public StreamingAcnUniverseSympholight(DistributedRepository owner, string type, string identifier)
            : base(owner, type, identifier)
        {
        }
    }
}
