using Torverex.DistributedData;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The sACN (E1.31) universes of the show.
    /// </summary>
    [SingletonService(typeof(StreamingAcnUniverseRepositorySympholight))]
    public sealed class StreamingAcnUniverseRepositorySympholight : EDmxUniverseRepositorySympholight<StreamingAcnUniverseSympholight>
    {
        public const int CurrentVersion = 1;

        public StreamingAcnUniverseRepositorySympholight(InstanceRepositoryPool instanceRepositoryPool)
            : base(instanceRepositoryPool, "StreamingAcnUniverses", CurrentVersion)
        {
        }

        protected override string UniverseType => "StreamingAcnUniverse";

        /// <summary>
        /// sACN universes are numbered from 1 (0 is reserved).
        /// </summary>
        protected override int FirstUniverseNumber => 1;

        protected override StreamingAcnUniverseSympholight Construct(string type, string identifier)
        {
            return new StreamingAcnUniverseSympholight(this, type, identifier);
        }
    }
}
