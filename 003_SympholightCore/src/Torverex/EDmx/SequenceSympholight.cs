using Torverex.DistributedData;

namespace Torverex.EDmx
{
    /// <summary>
    /// A recorded network DMX sequence of the instance.
    /// </summary>
    public sealed class SequenceSympholight : DistributedObject
    {
        public SequenceSympholight(DistributedRepository owner, string type, string identifier)
            : base(owner, type, identifier)
        {
        }

        protected override bool RequestTypeChange(string newType)
        {
            return false;
        }
    }
}
