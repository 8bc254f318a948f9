/*
 * Moves a system model from version 6 to version 7 by editing it in place. Devices matching one
 * exact manufacturer and type pair get their type renamed to the name that AttributedElementType
 * gives a device module class. Every bus connection of the DaliLineBus type gains a line input
 * type attribute set to Bus unless it already has one. Models of another type or version come back
 * unchanged.
 */
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.TorveRex.Topology;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.SystemModel.SystemModelUpdaters
{
    class AddDaliLine3AndCopperPort3 : IPersistentModelUpdater
    {
        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 6 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var prevModel = previousModel as PersistentSystemModel;
            // Any other type or version is returned as is, so only version 6 models are changed.
            if (prevModel == null || previousModel.Version != 6)
                return previousModel;

            // The version is raised before the edits, and the same instance is returned, so
            // callers see the changes on the object they passed in.
            prevModel.Version = 7;
            foreach (var device in prevModel.Devices)
            {
                // Both strings must match exactly, case included; all other devices keep their
                // type.
                if (device.Manufacturer == "TORVEREX" && device.Type == "TorverexToGoUsbDevice")
                {
                    device.Type = AttributedElementType.GetFromType(typeof (ProtocolTorverexToGoUsbDeviceModuleDevice)).Name;
                }
            }

            foreach (var busConnection in prevModel.BusConnections)
            {
                if (busConnection.Type == DaliLineBus.Type.Name)
                {
                    bool addsttributes = true;
                    for (int i = 0; i < busConnection.Attributes.Count; i++ )
                    {
                        var attribute = busConnection.Attributes[i];
                        // Null attribute entries are skipped; an existing attribute with this
                        // name, whatever its value, stops the default from being added.
                        if (attribute != null && attribute.Name == DaliLineBus.IdentifierLineInputType )
                        {
                            addsttributes = false;
                            break;
                        }

                    }

                    if (addsttributes)
                    {
                        busConnection.Attributes.Add(new PersistentSystemModelAttribute
                        {
                            Name = DaliLineBus.IdentifierLineInputType,
                            Value = DaliLineInputType.Bus.ToString()
                        }
                        );
                    }
                }
            }
            return prevModel;
        }
    }
}
