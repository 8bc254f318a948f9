/*
 * Upgrades a stored system model from version 2 to version 3 in place. In each device's DALI bus
 * interfaces, every attribute named as the address is renamed to the relative-address identifier.
 * Its value stays the same.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Base.Data;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace SympholightCore.ShowManagement.Persistence.Updaters
{
    internal class PersistentSystemModelUpdaterFromModel2To3 : IPersistentModelUpdater
    {
        private readonly ISettingsContainer m_Project;

        public PersistentSystemModelUpdaterFromModel2To3(ISettingsContainer project)
        {
            m_Project = project;
        }

        #region IPersistentModelUpdater Members

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int>() { 2 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentSystemModel model = previousModel as PersistentSystemModel;
            if (model == null || previousModel.Version != 2)
                return previousModel;

            model.Version = 3; // upgrade Version

            foreach (var device in model.Devices)
            {
                // The "?." makes the whole query null for a null device entry. Interfaces whose
                // Attributes is null are filtered out before SelectMany flattens the attributes.
                var address =  device?.BusInterfaces
                    .Where(b => b.Attributes != null && b.Name == ModelConstants.DEVICE_BUS_INTERFACE_DALI_ID)
                    .SelectMany(b => b.Attributes)
                    .Where(a => a.Name == ModelConstants.DEVICE_BUS_INTERFACE_ADDRESS_ID);
                
                // The query is lazy, so the filtering only happens when this loop enumerates it.
                if (address != null)
                {
                    foreach (var attr in address)
                    {
                        // Only the name changes; the stored address value is carried over as it
                        // was.
                        attr.Name = ModelConstants.DEVICE_BUS_INTERFACE_RELATIVE_ADDRESS_ID;
                    }
                }
            }

            return model;
        }

        #endregion
    }
}
