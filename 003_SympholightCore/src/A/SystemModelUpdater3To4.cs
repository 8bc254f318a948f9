/*
 * Migrates a persisted system model from version 3 to 4 by renaming device types found in a fixed
 * legacy table to the current SymplNodeTypes names. Devices with any other type are left as they
 * are, and other models or versions are returned unchanged.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Persistence;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace A
{
    
    internal class SystemModelUpdater3To4 : IPersistentModelUpdater
    {
        /// <summary>
        /// Lookups use the default string comparer, which is ordinal and case-sensitive, so a
        /// device type must match a legacy key exactly to be renamed.
        /// </summary>
        private readonly Dictionary<string, string> legacyTypeNames = new Dictionary<string, string>
        {
            { EHC.H(153079), SymplNodeTypes.SymplProDmx.Name },
            { EHC.H(153108), SymplNodeTypes.SymplProEpix.Name },
            { EHC.H(153149), SymplNodeTypes.SymplEssential.Name }
        };

        public SystemModelUpdater3To4()
        {
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 3 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentSystemModel model = previousModel as PersistentSystemModel;
            if (model == null || previousModel.Version != 3)
            {
                return previousModel;
            }

            model.Version = 4;

            foreach (PersistentSystemModelDevice device in model.Devices)
            {
                string deviceTypeName;
                if (this.legacyTypeNames.TryGetValue(device.Type, out deviceTypeName))
                {
                    device.Type = deviceTypeName;
                }
            }

            return model;
        }
    }
}
