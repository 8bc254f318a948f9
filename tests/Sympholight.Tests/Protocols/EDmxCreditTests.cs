using Torverex.DistributedData;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class EDmxCreditTests
    {
        [Fact]
        public void EveryUniverseThatUsesACreditNeedsOneWithoutLicence()
        {
            var pool = new InstanceRepositoryPool();
            var artNet = new ArtNetUniverseRepositorySympholight(pool);
            var sacn = new StreamingAcnUniverseRepositorySympholight(pool);
            artNet.CreateUniverse(1, autoMapable: true);
            using (var credits = new CreditManager(artNet, sacn))
            {
                var changes = 0;
                credits.UsedCreditsChanged += (sender, e) => changes++;
                Assert.Equal(1, credits.CreditsInUse);

                artNet.CreateUniverse(2);
                var universe = sacn.CreateUniverse(7, autoMapable: true);
                Assert.Equal(2, credits.CreditsInUse);
                Assert.Equal(1, changes);

                universe.UseCredit.Value = false;
                Assert.Equal(1, credits.CreditsInUse);
                artNet.Objects[1].UseCredit.Value = true;
                Assert.Equal(2, credits.CreditsInUse);
                Assert.Equal(3, changes);

                Assert.Equal(0, credits.ExistingCredits);
                Assert.Equal(2, credits.AdditionalCreditsNeeded);
                artNet.Clear();
                Assert.Equal(0, credits.CreditsInUse);
                Assert.Equal(0, credits.AdditionalCreditsNeeded);
            }
        }
    }
}
