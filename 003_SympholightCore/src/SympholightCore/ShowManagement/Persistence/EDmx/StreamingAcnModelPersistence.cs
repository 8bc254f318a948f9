/*
 * Converts StreamingAcn universe mappings between the editable
 * StreamingAcnUniverseRepositorySympholight and the serializable PersistentStreamingAcnModel. The
 * reader takes only a version 1 model and creates one universe per mapping inside a single bulk
 * update. The writer walks the repository's Objects into a version 1 model. A zero unicast address
 * and a missing destination map to each other: the writer stores null for 0, and the reader passes
 * a null address when the destination does not parse.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Sympholight.EDmx;
using System;
using System.Collections.Generic;
using System.Net;

namespace SympholightCore.ShowManagement.Persistence.EDmx
{
internal class StreamingAcnModelReader : IPersistentModelReader
{
    private readonly StreamingAcnUniverseRepositorySympholight _streamingAcnUniverseRepository;

    public StreamingAcnModelReader(StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository)
    {
        this._streamingAcnUniverseRepository = (streamingAcnUniverseRepository ?? throw new ArgumentNullException(A.OPS.K(168440)));
    }

    public Type GetPersistentModelType()
    {
        return typeof(PersistentStreamingAcnModel);
    }

    public Type GetEditableModelType()
    {
        return typeof(StreamingAcnUniverseRepositorySympholight);
    }

    public int GetPersistentModelVersion()
    {
        return 1;
    }

    public bool LoadFromPersistentModel(IPersistentModel persistentModel)
    {
        var streamingAcnModel = persistentModel as PersistentStreamingAcnModel;
        // Any other model type, or a version other than 1, returns false before the bulk update
        // starts, leaving the repository untouched.
        if (streamingAcnModel == null || streamingAcnModel.Version != 1)
        {
            return false;
        }
        this._streamingAcnUniverseRepository.StartBulkUpdate();
        foreach (PersistentStreamingAcnUniverseConfiguration persistentStreamingAcnUniverseConfiguration in streamingAcnModel.UniverseMappings)
        {
            IPAddress destination;
            // Unlike the ArtNet reader, a Destination that is null or not a valid IP address still
            // creates the universe, with a null address. IPAddress.TryParse returns false for
            // null.
            var unicastAdress = (!IPAddress.TryParse(persistentStreamingAcnUniverseConfiguration.Destination, out destination)) ? null : destination;
            this._streamingAcnUniverseRepository.CreateUniverse(persistentStreamingAcnUniverseConfiguration.StreamingAcnUniverse, persistentStreamingAcnUniverseConfiguration.UniverseId, unicastAdress, persistentStreamingAcnUniverseConfiguration.UseCredit);
        }
        this._streamingAcnUniverseRepository.EndBulkUpdate();
        return true;
    }

    public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
    {
        // Updating is not supported, and this returns false without touching the repository.
        return false;
    }
}

internal sealed class StreamingAcnModelWriter : IPersistentModelWriter
{
    private readonly StreamingAcnUniverseRepositorySympholight _streamingAcnUniverseRepository;

    public StreamingAcnModelWriter(StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository)
    {
        this._streamingAcnUniverseRepository = (streamingAcnUniverseRepository ?? throw new ArgumentNullException(A.OPS.K(168440)));
    }

    public Type GetPersistentModelType()
    {
        return typeof(PersistentStreamingAcnModel);
    }

    public Type GetEditableModelType()
    {
        return typeof(StreamingAcnUniverseRepositorySympholight);
    }

    public int GetPersistentModelVersion()
    {
        return 1;
    }

    public IPersistentModel SaveToPersistentModel()
    {
        var persistentStreamingAcnModel = new PersistentStreamingAcnModel();
        persistentStreamingAcnModel.Version = 1;
        persistentStreamingAcnModel.UniverseMappings = new List<PersistentStreamingAcnUniverseConfiguration>();
        // As in the ArtNet writer, the object's UniverseId is stored as StreamingAcnUniverse and
        // its SympholightUniverse as UniverseId. This matches the order in which the reader passes
        // them to CreateUniverse.
        foreach (var streamingAcnUniverseSympholight in this._streamingAcnUniverseRepository.Objects)
        {
            // A UnicastIp of 0 is written as a null Destination, which XmlSerializer leaves out as
            // an attribute. On load, that null fails TryParse and becomes a null address again.
            persistentStreamingAcnModel.UniverseMappings.Add(new PersistentStreamingAcnUniverseConfiguration
            {
                StreamingAcnUniverse = streamingAcnUniverseSympholight.UniverseId.Value,
                UseCredit = streamingAcnUniverseSympholight.UseCredit.Value,
                UniverseId = streamingAcnUniverseSympholight.SympholightUniverse.Value,
                Destination = ((streamingAcnUniverseSympholight.UnicastIp.Value == 0U) ? null : new IPAddress(streamingAcnUniverseSympholight.UnicastIp.Value).ToString())
            });
        }
        return persistentStreamingAcnModel;
    }
}
}
