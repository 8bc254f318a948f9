/*
 * Applies the same device type renaming as the version 3 updater, but to system models at version
 * 5, moving them to version 6. The three old network type names map to SymplNodeTypes names, and
 * only exact matches change. The model is edited in place and returned; other types or versions
 * pass through untouched.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SympholightCore.ShowManagement.Persistence.SystemModel.SystemModelUpdaters
{
    class RemoveNetworktypeSympholights2 : IPersistentModelUpdater
    {
        /// <summary>
        /// The same table as in RemoveNetworktypeSympholights; changing one table does not change
        /// the other.
        /// </summary>
        readonly Dictionary<string, string> mapping = new Dictionary<string, string>
        {
            { "NetworktypeSympholight", SymplNodeTypes.SymplProDmx.Name  },
            { "NetworktypeSympholightEpix", SymplNodeTypes.SymplProEpix.Name },
            { "NetworktypeSympholightEssential", SymplNodeTypes.SymplEssential.Name }
        };

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 5 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var prevModel = previousModel as PersistentSystemModel;
            if (prevModel == null || previousModel.Version != 5)
                return previousModel;

            // Raised before the renaming, so a model in which no device matches still ends up at
            // version 6.
            prevModel.Version = 6;
            foreach (var device in prevModel.Devices)
            {
                string newType;
                if (mapping.TryGetValue(device.Type, out newType))
                    device.Type = newType;
            }

            return prevModel;
        }
    }
}
