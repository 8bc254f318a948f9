using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// Updates a persistent model from one of its previous versions by one step.
    /// </summary>
    public interface IPersistentModelUpdater
    {
        /// <summary>
        /// Gets the type of the persistent model this updater works on.
        /// </summary>
        Type GetPersistentModelType();

        /// <summary>
        /// Gets the versions this updater can update from.
        /// </summary>
        ReadOnlyCollection<int> GetSupportedPreviousVersions();

        /// <summary>
        /// Updates <paramref name="previousModel"/>; <paramref name="allModels"/> holds the other
        /// models of the same show file.
        /// </summary>
        IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels);
    }
}
