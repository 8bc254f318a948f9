/*
 * Moves a system model from version 4 to version 5 by raising the Version number on the same
 * instance, with no content changed. Any other model type or version is returned unchanged.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.SystemModel.SystemModelUpdaters
{
    class AddDynamicPoolUpdater : IPersistentModelUpdater
    {
        public Type GetPersistentModelType()
        {
            return typeof (PersistentSystemModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> {4}.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var prevModel = previousModel as PersistentSystemModel;
            if(prevModel == null || previousModel.Version != 4)
                return previousModel;

            // Nothing else is touched, so the data of a version 4 model carries over as it was.
            prevModel.Version = 5;
            

            return prevModel;
        }
    }
}
