using System;

namespace Torverex.Devices.Rdm.Logic
{
    /// <summary>
    /// The value range of an RDM parameter as the device reports it; edited values are checked
    /// against it. Either limit may be null when the device did not report it.
    /// </summary>
    public sealed class RdmPropertyRangeAttribute
    {
        public RdmPropertyRangeAttribute(IComparable min, IComparable max)
        {
            Min = min;
            Max = max;
        }

        public IComparable Min { get; }

        public IComparable Max { get; }
    }
}
