namespace SympholightCore.Workflow.Blocks.Rdm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Torverex.Contracts.Internal.Rdm;
    using Torverex.Devices.Rdm.Model;
    using Torverex.Devices.Rdm.Model.RunTimeModel;
    using SympholightCore.Workflow.Blocks.Rdm.Model;
    internal static class RxRdmAccess
    {
        #region Internal methods
        /// <summary>
        /// Gets all Fixture Ids.
        /// </summary>
        /// <param name="model">The RDM model.</param>
        /// <returns>A list of fixture ids.</returns>
        internal static List<string> GetFixtureIds(RdmModelManager model)
        {
            List<string> fixtureIds = new List<string>();
            foreach (var topologyElementKvp in model.RunTimeModel.ReadOnlyTopologyElementDictionary)
            {
                if (topologyElementKvp.Key.IsRootDevice() || topologyElementKvp.Key.IsSubDevice())
                {
                    Torverex.Devices.Contracts.Internal.Interfaces.Rdm.RdmIdentifier? id = topologyElementKvp.Key.ToFixtureIdentifier();
                    if (id != null)
                    {
                        string friendlyName = null;
                        RdmElement friendlyNameElement = topologyElementKvp.Value.GetElement("FriendlyName.1");
                        RdmAttributeBase friendlyNameAttribute = friendlyNameElement?.GetAttribute("FriendlyName.1");
                        if (friendlyNameAttribute != null)
                        {
                            friendlyName = friendlyNameAttribute.GetTextValue();
                        }

                        fixtureIds.Add(new RdmDeviceIdWrapper(id.Value, friendlyName).ToString());
                    }
                }
            }

            return fixtureIds;
        }

        /// <summary>
        /// Gets all fixture ids from the bus for the specified controller id.
        /// </summary>
        /// <param name="model">The RDM model.</param>
        /// <param name="idGuid">The controller id.</param>
        /// <param name="portId">The port id. -1 means no port</param>
        /// <returns>A list of fixture ids, or an empty list if there are none. The list is camma seperated between each fixture id inside a bracket.</returns>
        internal static List<string> GetFixtureIds(RdmModelManager model, Guid idGuid, int portId = -1)
        {
            List<string> fixtureIds = new List<string>();
            var controllerTopologyElement = model.RunTimeModel.GetTopologyElement(new RdmModelElementId(idGuid, Torverex.Contracts.Internal.Rdm.Enum.RdmModelElementTarget.Controller));
            if (controllerTopologyElement != null)
            {
                //Get the bus, since a controller would have children that are busses
                foreach (var controllerChildKvp in controllerTopologyElement.ReadOnlyChildrenCollection)
                {
                    if (controllerChildKvp.Key.IsPort())
                    {
                        // A portId of -1 disables port filtering, so devices on every port of the
                        // controller are returned.
                        if (portId != -1 && portId != controllerChildKvp.Key.PortId)
                        {
                            continue;
                        }

                        //Lets get the device ids
                        foreach (var busChildKvp in controllerChildKvp.Value.ReadOnlyChildrenCollection)
                        {
                            if (busChildKvp.Key.IsRootDevice() || busChildKvp.Key.IsSubDevice())
                            {
                                Torverex.Devices.Contracts.Internal.Interfaces.Rdm.RdmIdentifier? id = busChildKvp.Key.ToFixtureIdentifier();
                                if (id != null)
                                {
                                    string friendlyName = null;
                                    RdmElement friendlyNameElement = busChildKvp.Value.GetElement("FriendlyName.1");
                                    RdmAttributeBase friendlyNameAttribute = friendlyNameElement?.GetAttribute("FriendlyName.1");
                                    if (friendlyNameAttribute != null)
                                    {
                                        friendlyName = friendlyNameAttribute.GetTextValue();
                                    }

                                    fixtureIds.Add(new RdmDeviceIdWrapper(id.Value, friendlyName).ToString());
                                }
                            }
                        }
                    }
                }
            }

            return fixtureIds;
        }

        /// <summary>
        /// Gets all manufacturer ids from the model, optionally filtered by a controller id.
        /// </summary>
        /// <param name="model">The RDM model.</param>
        /// <param name="filter">The ID of the controller to filter in.</param>
        /// <returns>A list of manufacturer ids. The list is camma seperated between each manufacturer id inside a bracket.</returns>
        internal static List<string> GetManufacturerIds(RdmModelManager model, Guid? filter = null)
        {
            List<string> manufacturerIds = new List<string>();
            // The capacity is sized to the total number of topology keys, an upper bound on
            // distinct manufacturers.
            Dictionary<ushort, string> results = new Dictionary<ushort, string>(model.RunTimeModel.ReadOnlyTopologyElementDictionary.Keys.Count());
            foreach (RdmModelElementId topologyElementKey in model.RunTimeModel.ReadOnlyTopologyElementDictionary.Keys)
            {
                if (filter != null && filter.Value != topologyElementKey.ControllerGuid)
                {
                    continue;
                }

                //We are only going to check if the root device has it
                if (topologyElementKey.IsRootDevice())
                {
                    var manufacturerId = topologyElementKey.ManufacturerId;
                    if (manufacturerId != null)
                    {
                        string manufacturerLabel = null;
                        // The first root device seen for a manufacturer decides its label. Later
                        // devices with the same id never replace it, even if the first had no
                        // label.
                        if (!results.ContainsKey(manufacturerId.Value))
                        {
                            var topElement = model.RunTimeModel.GetTopologyElement(topologyElementKey);
                            if (topElement != null)
                            {
                                RdmElement labelElement = topElement?.GetElement(@"ManufacturerLabel.1");
                                RdmAttributeBase labelAttribute = labelElement?.GetAttribute(@"ManufacturerLabel.1");
                                if (labelAttribute != null)
                                {
                                    manufacturerLabel = labelAttribute.GetTextValue();
                                }
                            }

                            // Stores a null label too, so the manufacturer is still listed and not
                            // looked up again.
                            results[manufacturerId.Value] = manufacturerLabel;
                        }
                    }
                }
            }

            foreach (var resultKvp in results)
            {
                // The output follows the dictionary's enumeration order, not the order in the
                // model.
                manufacturerIds.Add(new RdmDeviceIdWrapper(new Torverex.Devices.Contracts.Internal.Interfaces.Rdm.RdmUniqueId(resultKvp.Key), null, resultKvp.Value).ToString());
            }

            return manufacturerIds;
        }
        #endregion Internal methods
    }
}
