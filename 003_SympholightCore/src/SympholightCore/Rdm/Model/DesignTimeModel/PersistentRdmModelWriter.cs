/*
 * Saves the design-time RDM model as a version 1 PersistentRdmModel, keeping only priorities that
 * differ from their defaults. For each device, GetPersistentSettings filters its priority
 * settings. Custom parameters are kept when their priority is non-zero. Other parameters are kept
 * when their priority differs from the DefaultSchedulerPriority of the matching lookup-table
 * entry. A device with no surviving setting is left out, so an untouched model saves with an empty
 * device list.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using SympholightCore.ShowManagement.Persistence.RdmModel;

namespace SympholightCore.Rdm.Model.DesignTimeModel
{
    public sealed class PersistentRdmModelWriter : IPersistentModelWriter
    {
        private static readonly uint CURRENT_PERSISTENT_MODEL_VERSION = 1;
        
        private readonly RdmDesignTimeModel m_RdmModel;

        public PersistentRdmModelWriter(RdmDesignTimeModel rdmDesignTimeModel)
        {
            m_RdmModel = rdmDesignTimeModel;
        }

        public System.Type GetEditableModelType()
        {
            return typeof(RdmDesignTimeModel);
        }

        public System.Type GetPersistentModelType()
        {
            return typeof(PersistentRdmModel);
        }

        public int GetPersistentModelVersion()
        {
            return (int) CURRENT_PERSISTENT_MODEL_VERSION;
        }

        public IPersistentModel SaveToPersistentModel()
        {
            var persistentModel = new PersistentRdmModel
                                  {
                                      Version = (int) CURRENT_PERSISTENT_MODEL_VERSION,
                                      Devices = new List<PersistentRdmDeviceElement>()
                                  };

            // Devices are written in the order m_RdmModel.Devices yields them.
            foreach (var designTimeDevice in m_RdmModel.Devices)
            {
                var persistentDevice = new PersistentRdmDeviceElement()
                                       {
                                           DeviceId = designTimeDevice.DeviceId,
                                           ManufacturerId = designTimeDevice.ManufacturerId,
                                           SubDeviceIndex = designTimeDevice.SubDeviceIndex,
                                           ParameterSettings = GetPersistentSettings(designTimeDevice.ReadOnlyPrioritySettings.Values)
                                       };
                // Dropping devices whose settings all match their defaults keeps the file small;
                // on load such a device is simply absent.
                if (persistentDevice.ParameterSettings.Count > 0)
                {
                    persistentModel.Devices.Add(persistentDevice);
                }
            }
            return persistentModel;
        }

        private List<PersistentRdmPrioritySetting> GetPersistentSettings(ICollection<RdmDesignTimePrioritySetting> designTimePrioritySettings)
        {
            var persistentSettings = new List<PersistentRdmPrioritySetting>();
            foreach (var setting in designTimePrioritySettings)
            {
                // Identifiers carrying the custom prefix have no lookup-table entry, so zero is
                // treated as their default and only non-zero priorities are stored.
                if (setting.RdmElementIdentifier.Contains(CustomRdmParameterDefinition.CUSTOM_PARAMETER_PREFIX))
                {
                    if (setting.Priority != 0)
                    {
                        var persistedSetting = new PersistentRdmPrioritySetting
                                                 {
                                                     RdmElementIdentifier = setting.RdmElementIdentifier,
                                                     Priority = setting.Priority
                                                 };
                        // Skips a setting already in the list, as judged by
                        // PersistentRdmPrioritySetting's equality.
                        if (!persistentSettings.Contains(persistedSetting))
                        {
                            persistentSettings.Add(persistedSetting);
                        }
                    }

                    // Custom parameters never reach the lookup-table comparison below.
                    continue;
                }


                // Every lookup-table entry is scanned, so one setting can be added once for each
                // matching key, and the Contains check is what keeps the list free of repeats.
                foreach (var pair in m_RdmModel.LookupTable)
                {
                    var rdmElementIdentifier = GetSearchName(setting.RdmElementIdentifier);
                    // Only the part before the first space is compared with the key's text; the
                    // full identifier, suffix included, is what gets stored.
                    if (rdmElementIdentifier.Equals(pair.Key.ToString()) && setting.Priority != pair.Value.DefaultSchedulerPriority)
                    {
                        var persistedSetting = new PersistentRdmPrioritySetting
                                               {
                                                   RdmElementIdentifier = setting.RdmElementIdentifier,
                                                   Priority = setting.Priority
                                               };
                        if (!persistentSettings.Contains(persistedSetting))
                        {
                            persistentSettings.Add(persistedSetting);
                        }
                    }
                }
            }
            return persistentSettings;
        }
        /// <summary>
        /// Cuts an identifier at its first space: "X Y" gives "X". A string with no space, or one
        /// whose only space is at index 0, is returned unchanged.
        /// </summary>
        private static string  GetSearchName(string rdmElementIdentifier)
        {
            //Find the parameter
            var componentId = rdmElementIdentifier;
            var index = componentId.IndexOf(' ');
            if (index > 0)
            {
                componentId = componentId.Substring(0, index);
            }
            return componentId;
        }

    }
}
