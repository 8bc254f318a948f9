/*
 * Copies a chosen subset of a DataHubClient's distributed-data repositories into a
 * PersistentDistributedDataStorage for saving. SaveToPersistentModel walks the client's
 * repositories, keeps only those whose name is in a fixed set, and for each kept one enumerates
 * its objects locally. Every object becomes an identifier, a type name and its property bytes as a
 * Base64 string.
 */
using Torverex.Contracts;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SympholightCore.ShowManagement.Persistence.DistributedData
{
  /// <summary>
  /// Persistent model writer that persists the current state of the distributed data synchronizer to a <see cref="PersistentDistributedDataStorage"/>.
  /// </summary>
  public class PersistentDistributedDataWriter : IPersistentModelWriter
  {
    /// <summary>
    /// Repositories that are persisted.
    /// </summary>
    private readonly HashSet<string> _persistedRepositoryNames = new HashSet<string>()
    {
      "__torverex.updateserver.availableUpdates",
      "__sympholight.beginSynchronization"
    };

    /// <summary>
    /// Version of persistent distributed data storage.
    /// </summary>
    public static int PersistentModelVersion;

    /// <summary>
    /// Client that contains the information to be persisted.
    /// </summary>
    private readonly DataHubClient _dataHubClient;

    /// <summary>
    /// Ctor
    /// </summary>
    public PersistentDistributedDataWriter(DataHubClient dataHubClient)
    {
      // A null client is rejected here, so SaveToPersistentModel can use it without checks.
      _dataHubClient = dataHubClient ?? throw new ArgumentNullException(nameof(dataHubClient));
    }

    /// <inheritdoc/>
    public Type GetEditableModelType() => typeof(DataHubClient);

    /// <inheritdoc/>
    public Type GetPersistentModelType() => typeof(PersistentDistributedDataStorage);

    /// <inheritdoc/>
    public int GetPersistentModelVersion() => 1;

    /// <inheritdoc/>
    public IPersistentModel SaveToPersistentModel()
    {
      // The list starts empty, so a client with no matching repository gives storage with zero
      // repositories, not null.
      PersistentDistributedDataStorage storage = new PersistentDistributedDataStorage()
      {
        Version = 1,
        Repositories = new List<PersistentDistributedRepository>()
      };
      foreach (var repository in _dataHubClient.Repositories)
      {
        // Repositories whose name is not in the fixed set are skipped along with all their
        // objects.
        if (!_persistedRepositoryNames.Contains(repository.Value.Name))
          continue;

        PersistentDistributedRepository persistentRepository = new PersistentDistributedRepository()
        {
          Name = repository.Key,
          Version = repository.Value.Version,
          Objects = new List<PersistentDistributedObject>()
        };
        storage.Repositories.Add(persistentRepository);

        // The three out arrays are parallel: index i in each describes the same object, so one
        // loop index reads all of them.
        _dataHubClient.EnumerateObjectListLocally(repository.Value, out var objectTypes, out var objectIdentifiers, out var objectListsProperties);
        for (int i = 0; i < objectTypes.Length; i++)
        {
          // Property bytes are Base64-encoded so they fit in the string XML attribute.
          PersistentDistributedObject persistentObject = new PersistentDistributedObject
          {
            Identifier = objectIdentifiers[i],
            Type = objectTypes[i],
            Properties = Convert.ToBase64String(objectListsProperties[i])
          };
          persistentRepository.Objects.Add(persistentObject);
        }
      }

      return storage;
    }
  }
}
