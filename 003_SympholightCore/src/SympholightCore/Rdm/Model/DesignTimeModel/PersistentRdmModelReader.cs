/*
 * Turns a stored RDM model back into the editable design-time model. LoadFromPersistentModel
 * accepts only a PersistentRdmModel of version 1. It rebuilds one RdmDesignTimeDevice per stored
 * device, each with its priority settings, and hands the whole list to the model at once. Updating
 * an already loaded model is not supported.
 */
using System.Collections.Generic;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using SympholightCore.ShowManagement.Persistence.RdmModel;

namespace SympholightCore.Rdm.Model.DesignTimeModel
{
    public sealed class PersistentRdmModelReader : IPersistentModelReader
    {
        /// <summary>
        /// The version this reader reports through GetPersistentModelVersion; it matches the
        /// version PersistentRdmModelWriter stamps on saved models.
        /// </summary>
        private static readonly uint CURRENT_PERSISTENT_MODEL_VERSION = 1;

        private readonly RdmDesignTimeModel m_RdmModel;

        public PersistentRdmModelReader(RdmDesignTimeModel rdmDesignTimeModel)
        {
            m_RdmModel = rdmDesignTimeModel;
        }

        public System.Type GetEditableModelType()
        {
            return typeof (RdmDesignTimeModel);
        }

        public System.Type GetPersistentModelType()
        {
            return typeof (PersistentRdmModel);
        }

        public int GetPersistentModelVersion()
        {
            return (int) CURRENT_PERSISTENT_MODEL_VERSION;
        }

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            var persistentRdmModel = persistentModel as PersistentRdmModel;
            
            // A wrong model type or any other version gives false, and the design-time model is
            // left untouched.
            if (persistentRdmModel == null || persistentRdmModel.Version != 1)
                return false;

            var designTimeDevices = new List<RdmDesignTimeDevice>();
            foreach (var persistentDevice in persistentRdmModel.Devices)
            {
                // Every device and setting is tied to the same m_RdmModel that receives the
                // finished list below.
                var designTimeDevice = new RdmDesignTimeDevice(persistentDevice.ManufacturerId, persistentDevice.DeviceId, persistentDevice.SubDeviceIndex, m_RdmModel);
                designTimeDevices.Add(designTimeDevice);
                foreach (var persistedDesignTimePrioritySetting in persistentDevice.ParameterSettings)
                {
                    var designTimeSetting = new RdmDesignTimePrioritySetting(persistedDesignTimePrioritySetting.RdmElementIdentifier,
                                                                             persistedDesignTimePrioritySetting.Priority,
                                                                             m_RdmModel);
                    designTimeDevice.AddDesignTimePrioritySetting(designTimeSetting);
                }
            }
            // The model is handed the list only after every device is built, so an exception
            // inside the loops leaves the model's devices as they were.
            m_RdmModel.SetDesignTimeDevices(designTimeDevices);
            return true;
        }
        
        /// <summary>
        /// Always reports failure, so callers cannot merge a stored model into one that is already
        /// loaded.
        /// </summary>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // not supported
            return false;
        }

    }
}
