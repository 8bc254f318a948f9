/*
 * Converts ArtNet universe mappings between the editable ArtNetUniverseRepositorySympholight and
 * the serializable PersistentArtNetModel. The reader accepts only a version 1 model and recreates
 * each mapping as a universe inside one bulk update. The writer walks the repository's Objects and
 * emits a version 1 model, turning each numeric unicast address into dotted text that the reader
 * parses back.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Sympholight.EDmx;
using System;
using System.Collections.Generic;
using System.Net;

namespace SympholightCore.ShowManagement.Persistence.EDmx
{
internal class ArtNetModelReader : IPersistentModelReader
{
    private readonly ArtNetUniverseRepositorySympholight _artNetUniverseRepository;

    public ArtNetModelReader(ArtNetUniverseRepositorySympholight artNetUniverseRepository)
    {
        this._artNetUniverseRepository = (artNetUniverseRepository ?? throw new ArgumentNullException(A.OPS.K(168390)));
    }

    public Type GetPersistentModelType()
    {
        return typeof(PersistentArtNetModel);
    }

    public Type GetEditableModelType()
    {
        return typeof(ArtNetUniverseRepositorySympholight);
    }

    public int GetPersistentModelVersion()
    {
        return 1;
    }

    public bool LoadFromPersistentModel(IPersistentModel persistentModel)
    {
        var artNetModel = persistentModel as PersistentArtNetModel;
        if (artNetModel == null || artNetModel.Version != 1)
        {
            return false;
        }
        // Universe creation is bracketed by StartBulkUpdate and EndBulkUpdate, so every mapping in
        // the model is created inside one bulk update.
        this._artNetUniverseRepository.StartBulkUpdate();
        foreach (PersistentArtNetUniverseConfiguration persistentArtNetUniverseConfiguration in artNetModel.UniverseMappings)
        {
            IPAddress destination;
            // A mapping whose Destination is not a valid IP address is skipped and gets no
            // universe; the StreamingAcn reader keeps such entries instead.
            if (IPAddress.TryParse(persistentArtNetUniverseConfiguration.Destination, out destination))
            {
                this._artNetUniverseRepository.CreateUniverse(persistentArtNetUniverseConfiguration.ArtNetUniverse, persistentArtNetUniverseConfiguration.UniverseId, destination, persistentArtNetUniverseConfiguration.UseCredit);
            }
        }
        this._artNetUniverseRepository.EndBulkUpdate();
        return true;
    }

    public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
    {
        // Updating is not supported: this returns false without touching the repository.
        return false;
    }
}

internal sealed class ArtNetModelWriter : IPersistentModelWriter
{
    private readonly ArtNetUniverseRepositorySympholight _artNetUniverseRepository;

    public ArtNetModelWriter(ArtNetUniverseRepositorySympholight artNetUniverseRepository)
    {
        this._artNetUniverseRepository = (artNetUniverseRepository ?? throw new ArgumentNullException(A.OPS.K(168390)));
    }

    public Type GetPersistentModelType()
    {
        return typeof(PersistentArtNetModel);
    }

    public Type GetEditableModelType()
    {
        return typeof(ArtNetUniverseRepositorySympholight);
    }

    public int GetPersistentModelVersion()
    {
        return 1;
    }

    public IPersistentModel SaveToPersistentModel()
    {
        var persistentArtNetModel = new PersistentArtNetModel();
        persistentArtNetModel.Version = 1;
        persistentArtNetModel.UniverseMappings = new List<PersistentArtNetUniverseConfiguration>();
        // The field names swap here: the object's UniverseId becomes ArtNetUniverse and its
        // SympholightUniverse becomes UniverseId. The reader hands these to CreateUniverse as its
        // first and second arguments.
        foreach (var artNetUniverseSympholight in this._artNetUniverseRepository.Objects)
        {
            persistentArtNetModel.UniverseMappings.Add(new PersistentArtNetUniverseConfiguration
            {
                ArtNetUniverse = artNetUniverseSympholight.UniverseId.Value,
                Destination = new IPAddress(artNetUniverseSympholight.UnicastIp.Value).ToString(),
                UseCredit = artNetUniverseSympholight.UseCredit.Value,
                UniverseId = artNetUniverseSympholight.SympholightUniverse.Value
            });
        }
        return persistentArtNetModel;
    }
}
}
