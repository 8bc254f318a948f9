/*
 * Lists RDM devices and manufacturers from the run-time topology held by an RdmModelManager, and
 * defines a workflow block type with a controller property, a device property and one output port.
 * The helper methods walk either the whole topology dictionary or the port children of one
 * controller. They keep root devices and sub devices, or only the manufacturers of root devices,
 * and read an optional text attribute as a label or name. Each entry is returned as the string
 * form of an RdmDeviceIdWrapper. The block type's descriptors are built once in its static
 * constructor, and AppendIndex and ParseIndex write and read back a trailing integer on a name.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Rdm.Enum;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static class RdmDeviceIdHelper
    {
        /// <summary>
        /// Scans every element in the run-time topology dictionary, so devices under all
        /// controllers and ports are included, in the dictionary's enumeration order.
        /// </summary>
        public static List<string> GetDeviceIds(RdmModelManager manager)
        {
            var returnList = new List<string>();
            foreach (KeyValuePair<RdmModelElementId, RdmTopologyElement> keyValuePair in manager.RunTimeModel.ReadOnlyTopologyElementDictionary)
            {
                if (keyValuePair.Key.IsRootDevice() || keyValuePair.Key.IsSubDevice())
                {
                    // Root or sub devices whose key yields no fixture identifier are dropped and
                    // add nothing to the list.
                    RdmIdentifier? nullable = keyValuePair.Key.ToFixtureIdentifier();
                    if (nullable.HasValue)
                    {
                        // The label stays null when the element or the attribute is missing, and
                        // the device is still listed with no label.
                        string label = null;
                        RdmAttributeBase attribute = keyValuePair.Value.GetElement(EHC.H(54975))?.GetAttribute(EHC.H(54975));
                        if (attribute != null)
                        {
                            label = attribute.GetTextValue();
                        }
                        returnList.Add(new RdmDeviceIdWrapper(nullable.Value, label).ToString());
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Returns devices found under the ports of one controller; the default port of -1 means
        /// every port of that controller.
        /// </summary>
        public static List<string> GetPortDeviceIds(RdmModelManager manager, Guid controllerGuid, int port = -1)
        {
            var returnList = new List<string>();
            RdmTopologyElement topologyElement = manager.RunTimeModel.GetTopologyElement(new RdmModelElementId(controllerGuid, RdmModelElementTarget.DeviceParent));
            // A controller with no DeviceParent element in the model gives an empty list rather
            // than an error.
            if (topologyElement != null)
            {
                foreach (KeyValuePair<RdmModelElementId, RdmTopologyElement> keyValuePair in topologyElement.ReadOnlyChildrenCollection)
                {
                    if (keyValuePair.Key.IsPort())
                    {
                        if (port != -1)
                        {
                            long num = (long)port;
                            long? num2;
                            if (keyValuePair.Key.PortId == null)
                            {
                                num2 = null;
                            }
                            else
                            {
                                num2 = new long?((long)keyValuePair.Key.PortId.GetValueOrDefault());
                            }
                            long? num3 = num2;
                            // Skips a port whose PortId is null or differs from the requested one,
                            // comparing both as long. For example, port 2 keeps a port with PortId
                            // 2 and drops ports with PortId 3 or with none.
                            if (!(num == num3.GetValueOrDefault() & num3 != null))
                            {
                                continue;
                            }
                        }
                        // Only the direct children of each port are examined; deeper descendants
                        // are not visited here.
                        foreach (KeyValuePair<RdmModelElementId, RdmTopologyElement> keyValuePair2 in keyValuePair.Value.ReadOnlyChildrenCollection)
                        {
                            if (keyValuePair2.Key.IsRootDevice() || keyValuePair2.Key.IsSubDevice())
                            {
                                RdmIdentifier? nullable = keyValuePair2.Key.ToFixtureIdentifier();
                                if (nullable.HasValue)
                                {
                                    string label = null;
                                    RdmAttributeBase attribute = keyValuePair2.Value.GetElement(EHC.H(54975))?.GetAttribute(EHC.H(54975));
                                    if (attribute != null)
                                    {
                                        label = attribute.GetTextValue();
                                    }
                                    returnList.Add(new RdmDeviceIdWrapper(nullable.Value, label).ToString());
                                }
                            }
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Collects one entry per distinct manufacturer id among root devices. When controllerGuid
        /// is given, only keys of that controller count.
        /// </summary>
        public static List<string> GetManufacturerIds(RdmModelManager manager, Guid? controllerGuid = default(Guid?))
        {
            var returnList = new List<string>();
            // The capacity is the total key count, which is an upper bound on the number of
            // distinct manufacturers.
            var dictionary = new Dictionary<ushort, string>(manager.RunTimeModel.ReadOnlyTopologyElementDictionary.Keys.Count);
            foreach (RdmModelElementId rdmModelElementId in manager.RunTimeModel.ReadOnlyTopologyElementDictionary.Keys)
            {
                RdmModelElementId key = rdmModelElementId;
                if (controllerGuid == null || controllerGuid.Value == key.ControllerGuid)
                {
                    if (key.IsRootDevice() && key.ManufacturerId != null)
                    {
                        string value = null;
                        // The first root device seen for a manufacturer id supplies its name. If
                        // that device has no name attribute, null is stored, and later devices
                        // with the same id do not replace it.
                        if (!dictionary.ContainsKey(key.ManufacturerId.Value))
                        {
                            RdmTopologyElement topologyElement = manager.RunTimeModel.GetTopologyElement(key);
                            if (topologyElement != null)
                            {
                                RdmAttributeBase attribute = topologyElement.GetElement(EHC.H(54998))?.GetAttribute(EHC.H(54998));
                                if (attribute != null)
                                {
                                    value = attribute.GetTextValue();
                                }
                            }
                            dictionary[key.ManufacturerId.Value] = value;
                        }
                    }
                }
            }
            foreach (KeyValuePair<ushort, string> keyValuePair in dictionary)
            {
                // Each wrapper is built from an RdmUniqueId made from the manufacturer id alone,
                // with no label and the collected name, which may be null.
                returnList.Add(new RdmDeviceIdWrapper(new RdmUniqueId(keyValuePair.Key), null, keyValuePair.Value).ToString());
            }
            return returnList;
        }
    }

    internal static partial class RdmDeviceIdBlockType
    {
        private static string textValue;

        private static char charValue;

        internal static string InternalText;

        public static string PublicText;

        public static readonly IBlockType BlockType;

        public static readonly GuidDescriptionPairBlockPropertyDescriptor ControllerProperty;

        public static readonly GuidDescriptionPairBlockPropertyDescriptor DeviceProperty;

        // The RDM device id put out.
        public static readonly ObjectPortDescriptor wd;

        /// <summary>
        /// Creates the port and property descriptors before the arrays that reference them, and the
        /// block type last, since it takes both arrays.
        /// </summary>
        static RdmDeviceIdBlockType()
        {
            ControllerProperty = new GuidDescriptionPairBlockPropertyDescriptor(EHC.H(55033), EHC.H(55080), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(55095), EHC.H(55196), new IBlockDataType[0]);
            DeviceProperty = new GuidDescriptionPairBlockPropertyDescriptor(EHC.H(55235), EHC.H(55282), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(55297), EHC.H(55196), new IBlockDataType[0]);
            wd = new ObjectPortDescriptor(EHC.H(55282), EHC.H(55364), PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]
            {
                wd
            };
            BlockPropertyDescriptor[] blockPropertyDescriptors = new BlockPropertyDescriptor[]
            {
                ControllerProperty,
                DeviceProperty
            };
            // The block type gets the single output port and the two properties, controller first
            // and device second.
            BlockType = new TriggerPortBlockType(EHC.H(55387), EHC.H(55432), true, portDescriptors, blockPropertyDescriptors, null);
        }

        internal static string AppendIndex(string name, int index)
        {
            // Joins the name, a separator string and the index formatted with a format string.
            return name + EHC.H(21544) + string.Format(EHC.H(24520), index);
        }

        /// <summary>
        /// Collects the characters after the last character with code 95 and parses them as an int.
        /// For example, with such a character followed by "12" at the end, it returns 12. With no
        /// such character the whole name is parsed, so "7" gives 7. Null, empty or non-numeric text
        /// gives -1.
        /// </summary>
        internal static int ParseIndex(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                string text = string.Empty;
                for (int i = name.Length - 1; i >= 0; i--)
                {
                    if (name[i] == 95)
                    {
                        break;
                    }
                    text = name[i] + text;
                }
                int result;
                if (int.TryParse(text, out result))
                {
                    return result;
                }
            }
            return -1;
        }
    }
}
