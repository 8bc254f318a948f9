using Torverex.DistributedData;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The Art-Net universes of the show.
    /// </summary>
    [SingletonService(typeof(ArtNetUniverseRepositorySympholight))]
    public sealed class ArtNetUniverseRepositorySympholight : EDmxUniverseRepositorySympholight<ArtNetUniverseSympholight>
    {
        public const int CurrentVersion = 1;

        public ArtNetUniverseRepositorySympholight(InstanceRepositoryPool instanceRepositoryPool)
            : base(instanceRepositoryPool, "ArtNetUniverses", CurrentVersion)
        {
        }

        protected override string UniverseType => "ArtNetUniverse";

        protected override ArtNetUniverseSympholight Construct(string type, string identifier)
        {
            return new ArtNetUniverseSympholight(this, type, identifier);
        }
    }
}
