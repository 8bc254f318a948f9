using Torverex.DistributedData;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.EDmx
{
    /// <summary>
    /// The recorded network DMX sequences of the instance; they are not part of the show.
    /// </summary>
    [SingletonService(typeof(SequenceRepositorySympholight))]
    public sealed class SequenceRepositorySympholight : DistributedRepository<SequenceSympholight>
    {
        public const int CurrentVersion = 1;

        public SequenceRepositorySympholight(InstanceRepositoryPool instanceRepositoryPool)
            : base(instanceRepositoryPool, "Sequences", null, true, CurrentVersion)
        {
        }

        protected override SequenceSympholight Construct(string type, string identifier)
        {
            return new SequenceSympholight(this, type, identifier);
        }
    }
}
