/*
 * Migrates a persisted system model from version 2 to version 3 in place by renaming one
 * attribute. For each device, attributes named lacltmode on bus interfaces named Control are
 * renamed to laclxtwmode. Their values and all other attributes are left alone. Models of another
 * type or version are returned unchanged.
 */
using Torverex.Base.Data;
using Torverex.Base.Persistence;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Persistence;
using Torverex.Devices.Configuration;
using Torverex.Scripting.Compatibility;
using SympholightCore.ScriptManagement;
using SympholightCore.ScriptManagement.OscScriptEditor;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Torverex.Sympholight.Core.Persistence.SystemModelMigration.SystemModlUpdaters
{
    class SystemModelUpdaterV3 : IPersistentModelUpdater
    {
        private readonly ISettingsContainer m_SettingsContainer;

        public SystemModelUpdaterV3(ISettingsContainer settingsContainer)
        {
            m_SettingsContainer = settingsContainer;
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 2 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentSystemModel systemModelModel = previousModel as PersistentSystemModel;

            if (systemModelModel == null || previousModel.Version != 2)
            {
                return previousModel;
            }

            systemModelModel.Version = 3;

            foreach (var device in systemModelModel.Devices)
            {
                // A null device makes the whole query null, which the following check skips.
                // Interfaces with a null attribute list are filtered out before SelectMany. The
                // query is lazy and runs during the loop below, and each attribute is tested
                // before its name is changed.
                IEnumerable<PersistentSystemModelAttribute> attributes = device?.BusInterfaces
                    .Where(busInterface => busInterface.Attributes != null
                        && busInterface.Name == "Control")
                    .SelectMany(busInterface => busInterface.Attributes)
                    .Where(attr => attr.Name == "lacltmode");

                if (attributes != null)
                {
                    foreach (PersistentSystemModelAttribute attr in attributes)
                    {
                       attr.Name = "laclxtwmode";
                    }
                }
            }

            return systemModelModel;
        }
    }
}
