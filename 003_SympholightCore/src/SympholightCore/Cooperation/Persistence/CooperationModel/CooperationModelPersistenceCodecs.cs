/*
 * Converts the cooperation model to and from its persisted form, version 1 only. The reader
 * rebuilds one CooperationDevice per persisted device. It marks as self the device whose hardware
 * id equals the model's instance id, and re-creates device and feature affinities with priorities
 * capped at 100. The writer walks the model's devices in order and converts each affinity through
 * its own ToPersistent. Saved priorities are not capped, so a value above 100 comes back as 100
 * after a save and load.
 */
using System;
using A;
using System.Collections.Generic;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ShowManagement.Persistence.CooperationModel;

namespace SympholightCore.Cooperation.Persistence.CooperationModel
{
    internal sealed class CooperationModelPersistenceReader : IPersistentModelReader
    {
        public static int InstanceCount;

        private readonly Cooperation.Model.CooperationModel cooperationModel;

        public CooperationModelPersistenceReader(Cooperation.Model.CooperationModel cooperationModel)
        {
            this.cooperationModel = cooperationModel;
        }

        public Type GetEditableModelType()
        {
            return typeof(Cooperation.Model.CooperationModel);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentCooperationModel);
        }

        public int GetPersistentModelVersion()
        {
            return 1;
        }

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // Any other version returns false before the payload is looked at.
            return persistentModel.Version == 1 && this.LoadFromPersistentModel1(persistentModel);
        }

        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // Returns false whatever model it is given.
            return false;
        }

        private bool LoadFromPersistentModel1(IPersistentModel persistentModel)
        {
            PersistentCooperationModel p = persistentModel as PersistentCooperationModel;
            // A model of another type returns false, and nothing is added.
            if (p == null)
            {
                return false;
            }

            // Devices are appended through the model's Add without clearing it first. An empty
            // device list still returns true.
            for (int iterator = 0; iterator < p.Devices.Count; iterator++)
            {
                CooperationDevice device;
                if (p.Devices[iterator].HardwareId == this.cooperationModel.InstanceUid)
                {
                    // Built without a manager, so the self device's PriorityIndex keeps its stored
                    // value until SetManager is called.
                    device = new CooperationDevice(this.cooperationModel, p.Devices[iterator].Guid, null, true)
                    {
                        Name = p.Devices[iterator].Name
                    };
                }
                else
                {
                    device = new CooperationDevice(this.cooperationModel, p.Devices[iterator].Guid, null)
                    {
                        Name = p.Devices[iterator].Name
                    };
                }

                // For self, this equals the id set by the constructor and does nothing. For other
                // devices, a non-empty id raises the connect events, which have no subscribers on
                // a newly built device, and an empty id leaves the device unbound.
                device.HardwareId = p.Devices[iterator].HardwareId;
                if (GetAffinities(p.Devices[iterator], out List<CooperationAffinity> affinities))
                {
                    device.AddAffinities(affinities);
                }
                this.cooperationModel.Add(device);
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the device or its affinity list is null, and the out list is
        /// then empty. Entries of other persistent types are skipped.
        /// </summary>
        private static bool GetAffinities(PersistentCooperationDevice device, out List<CooperationAffinity> affinities)
        {
            affinities = new List<CooperationAffinity>();

            if (device?.Affinities == null)
            {
                return false;
            }

            for (int iterator = 0; iterator < device.Affinities.Count; iterator++)
            {
                if (device.Affinities[iterator] is PersistentDeviceAffinity p)
                {
                    // Priorities are capped: 250 loads as 100, while 40 stays 40.
                    affinities.Add(new DeviceAffinity(p.Identifier)
                    {
                        Priority = Math.Min(p.Priority, 100u)
                    });
                }
                else if (device.Affinities[iterator] is PersistentFeatureAffinity f)
                {
                    affinities.Add(new FeatureAffinity(f.Identifier)
                    {
                        Priority = Math.Min(f.Priority, 100u)
                    });
                }
            }

            return true;
        }
    }

    internal sealed class CooperationModelPersistenceWriter : IPersistentModelWriter
    {
        public static int InstanceCount;

        private readonly Cooperation.Model.CooperationModel cooperationModel;

        public CooperationModelPersistenceWriter(Cooperation.Model.CooperationModel cooperationModel)
        {
            this.cooperationModel = cooperationModel;
        }

        public Type GetEditableModelType()
        {
            return typeof(Cooperation.Model.CooperationModel);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentCooperationModel);
        }

        public int GetPersistentModelVersion()
        {
            return 1;
        }

        public IPersistentModel SaveToPersistentModel()
        {
            // Always writes version 1, the only version the reader accepts.
            return new PersistentCooperationModel
            {
                Version = 1,
                Devices = this.GetPersistentCooperationDevices()
            };
        }

        private List<PersistentCooperationDevice> GetPersistentCooperationDevices()
        {
            List<PersistentCooperationDevice> devices = new List<PersistentCooperationDevice>();
            // Devices are written in CooperationDevices order, and the reader adds them back in
            // that same order.
            for (int iterator = 0; iterator < this.cooperationModel.CooperationDevices.Count; iterator++)
            {
                PersistentCooperationDevice d = new PersistentCooperationDevice
                {
                    Guid = this.cooperationModel.CooperationDevices[iterator].Guid,
                    Name = this.cooperationModel.CooperationDevices[iterator].Name,
                    HardwareId = this.cooperationModel.CooperationDevices[iterator].HardwareId,
                    Affinities = GetPersistentAffinities(this.cooperationModel.CooperationDevices[iterator])
                };
                devices.Add(d);
            }

            return devices;
        }

        private static List<PersistentCooperationAffinity> GetPersistentAffinities(CooperationDevice device)
        {
            List<PersistentCooperationAffinity> persistentAffinities = new List<PersistentCooperationAffinity>();
            foreach (var affinity in device.Affinities.Values)
            {
                // Each affinity produces its own persisted form. The reader restores only
                // PersistentDeviceAffinity and PersistentFeatureAffinity entries.
                persistentAffinities.Add(affinity.ToPersistent());
            }
            return persistentAffinities;
        }

    }
}
