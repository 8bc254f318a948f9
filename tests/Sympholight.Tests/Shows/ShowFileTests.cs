using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.DistributedData;
using SympholightCore.ShowManagement.Persistence.EDmx;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.Shows
{
    public class ShowFileTests
    {
        /// <summary>
        /// A repository under one of the names the show file keeps (the program makes none of them
        /// itself), with objects carrying a value and a list.
        /// </summary>
        private sealed class SynchronizationRepository : DistributedRepository<SynchronizationRepository.Entry>
        {
            public SynchronizationRepository(InstanceRepositoryPool pool)
                : base(pool, "__sympholight.beginSynchronization", null, false, 3)
            {
            }

            protected override Entry Construct(string type, string identifier) => new Entry(this, type, identifier);

            public sealed class Entry : DistributedObject
            {
                public Entry(DistributedRepository owner, string type, string identifier)
                    : base(owner, type, identifier)
                {
                    Count = RegisterProperty(nameof(Count), 0);
                    Names = RegisterListProperty<string>(nameof(Names));
                }

                public IDistributedObjectProperty<int> Count { get; }

                public IDistributedObjectListProperty<string> Names { get; }

                protected override bool RequestTypeChange(string newType) => false;
            }
        }

        private static PersistentShowFile SaveAndReadBack(params IPersistentModelWriter[] writers)
        {
            var showFile = new PersistentShowFile
            {
                Version = 2,
                ShowId = Guid.NewGuid(),
                Models = writers.Select(writer => (PersistentModel)writer.SaveToPersistentModel()).ToList()
            };
            using (var stream = new MemoryStream())
            {
                showFile.SaveToXml(stream);
                stream.Position = 0;
                return PersistentShowFile.FromXml(stream);
            }
        }

        [Fact]
        public void NetworkUniversesAndDistributedDataComeBackFromTheShowFile()
        {
            var pool = new InstanceRepositoryPool();
            var artNet = new ArtNetUniverseRepositorySympholight(pool);
            var sacn = new StreamingAcnUniverseRepositorySympholight(pool);
            var repository = new SynchronizationRepository(pool);
            var hub = new DataHubClient(pool);
            var dmxUniverse = Guid.NewGuid();
            artNet.CreateUniverse(7, dmxUniverse, IPAddress.Parse("192.168.1.20"), true);
            sacn.CreateUniverse(12, dmxUniverse, null, false);
            var entry = repository.Create("entry", "a");
            entry.Count.Value = 5;
            entry.Names.Value = new[] { "x", "y" };

            var loaded = SaveAndReadBack(new ArtNetModelWriter(artNet), new StreamingAcnModelWriter(sacn), new PersistentDistributedDataWriter(hub));

            var otherPool = new InstanceRepositoryPool();
            var otherArtNet = new ArtNetUniverseRepositorySympholight(otherPool);
            var otherSacn = new StreamingAcnUniverseRepositorySympholight(otherPool);
            var otherRepository = new SynchronizationRepository(otherPool);
            Assert.True(new ArtNetModelReader(otherArtNet).LoadFromPersistentModel(loaded.Models[0]));
            Assert.True(new StreamingAcnModelReader(otherSacn).LoadFromPersistentModel(loaded.Models[1]));
            Assert.True(new DistributedDataModelReader(new DataHubClient(otherPool)).LoadFromPersistentModel(loaded.Models[2]));

            var universe = Assert.Single(otherArtNet.Objects);
            Assert.Equal(7, universe.UniverseId.Value);
            Assert.Equal(dmxUniverse, universe.SympholightUniverse.Value);
            Assert.Equal("192.168.1.20", new IPAddress(universe.UnicastIp.Value).ToString());
            Assert.True(universe.UseCredit.Value);
            // sACN without a destination sends to all: no unicast address
            Assert.Equal(0u, Assert.Single(otherSacn.Objects).UnicastIp.Value);
            var restored = Assert.Single(otherRepository.Objects);
            Assert.Equal("a", restored.Identifier);
            Assert.Equal(5, restored.Count.Value);
            Assert.Equal(new[] { "x", "y" }, restored.Names.Value);
        }
    }
}
