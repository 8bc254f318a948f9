/*
 * Builds workflow block metadata from RDM device data. Static descriptors define one block type
 * with a string out port, two event out ports and two properties. Per-index factory methods create
 * design-time properties and ports whose names carry the zero-based index, while their default
 * labels show index + 1. The string-property factories fill their choice lists from the RDM
 * run-time model: one gathers parameter names across devices, and two list the visible attributes
 * of a single parameter element. Layout helpers turn layouts and fader layout groups into
 * Guid/description pairs, each list headed by the empty entry sh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Torverex.Base.Data;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.OldRenderEngine.Rendering.Faders;

using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A {
    #pragma warning disable

    internal static class JTM {
        public static string O = OPS.K(45509);
        public static string J = OPS.K(45553);
        public static string F = OPS.K(45605);
        public static string N = OPS.K(45650);
        public static string V = OPS.K(45697);
        public static string E = OPS.K(45743);
        public static string U = OPS.K(45790);
        public static string T = OPS.K(45834);
        public static string H = OPS.K(45882);
        public static string Q = OPS.K(45920);

        /// <summary>
        /// Assigned in the static constructor rather than inline because it needs the port and
        /// property arrays. Static field initializers run in textual order before the constructor
        /// body, so every descriptor it uses already exists.
        /// </summary>
        public static readonly IBlockType sf;

        /// <summary>
        /// Function classes that K(Layout) accepts; a layout group whose class is not in this set
        /// is left out of the choice list.
        /// </summary>
        internal static readonly HashSet<DeviceFunctionClass> sg = new HashSet<DeviceFunctionClass> {
            IntensityFaderFuncSpec.Class,
            RgbFaderFuncSpec.Class,
            RgbwFaderFuncSpec.Class,
        };

        /// <summary>
        /// Entry with Guid.Empty that heads every list from K(LayoutModel) and K(Layout) and serves
        /// as the default of sl and sm. It must stay declared above sl and sm: static initializers
        /// run top to bottom, so moving it lower would hand them a null default.
        /// </summary>
        public static readonly GuidDescriptionPair sh = new GuidDescriptionPair(Guid.Empty, OPS.K(9957));
        public static readonly Int64BlockPropertyDescriptor si = new Int64BlockPropertyDescriptor(OPS.K(49121), OPS.K(49174), 1L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(49215), OPS.K(49314));
        public static readonly EnumBlockPropertyDescriptor<RdmObserverBlockTarget> sj = new EnumBlockPropertyDescriptor<RdmObserverBlockTarget>(OPS.K(49355), OPS.K(49398), RdmObserverBlockTarget.Any, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(49423), OPS.K(49314));
        public static readonly StringBlockPropertyDescriptor sk = new StringBlockPropertyDescriptor(OPS.K(49583), OPS.K(49648), OPS.K(9957), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(49697), OPS.K(49945));
        public static readonly GuidDescriptionPairBlockPropertyDescriptor sl = new GuidDescriptionPairBlockPropertyDescriptor(OPS.K(49986), OPS.K(50039), sh, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(50052), OPS.K(49945));
        public static readonly GuidDescriptionPairBlockPropertyDescriptor sm = new GuidDescriptionPairBlockPropertyDescriptor(OPS.K(50103), OPS.K(50166), sh, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(50191), OPS.K(49945));
        /// <summary>
        /// Active out port carrying a string, with both count arguments set to 1.
        /// </summary>
        public static readonly StringPortDescriptor sn = new StringPortDescriptor(OPS.K(50290), OPS.K(50290), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
        public static readonly EventOutPortDescriptor so = new EventOutPortDescriptor(OPS.K(50303), OPS.K(50326));
        public static readonly EventOutPortDescriptor sp = new EventOutPortDescriptor(OPS.K(50351), OPS.K(50372));

        static JTM()
        {
            // The block type receives the ports in the order sn, so, sp and the properties in the
            // order sj, si.
            IPortDescriptor[] portDescriptorArray = { JTM.sn, JTM.so, JTM.sp };
            BlockPropertyDescriptor[] blockPropertyDescriptorArray = { JTM.sj, JTM.si };
            JTM.sf = new BlockType(OPS.K(50395), OPS.K(50428), false, portDescriptorArray, blockPropertyDescriptorArray);
        }

        /// <summary>
        /// Creates a string property whose name ends in the zero-based index and whose label ends
        /// in index + 1, so index 0 gives name suffix "0" and label suffix "1". Its choice list
        /// holds the parameter names gathered for deviceIds. If the created instance is not an SVM,
        /// the cast yields null, no settings are applied and null is returned.
        /// </summary>
        public static IDesignTimeBlockProperty K(int index, IDesignTimeBlock block, RdmModelManager modelManager, List<RdmIdentifier>? deviceIds = null, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            SVM? property = new StringBlockPropertyDescriptor(OPS.K(46904) + index.ToString(), OPS.K(46929) + label, OPS.K(9957), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(46970), OPS.K(47628) + label).CreateDesignTimeInstance(block) as SVM;
            if (property != null)
            {
                property.CanEditText = true;
                property.CanUnsetValue = false;
                property.D(K(modelManager, deviceIds));
            }
            return property;
        }

        /// <summary>
        /// Unlike its neighbours, this overload defaults to an empty string, takes no label and
        /// attaches no choice list. Both its name and its description end in index + 1.
        /// </summary>
        public static IDesignTimeBlockProperty K(int index, IDesignTimeBlock block, RdmModelManager modelManager)
        {
            SVM? property = new StringBlockPropertyDescriptor(OPS.K(47677) + index.ToString(), OPS.K(47706) + (index + 1).ToString(), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(47737), OPS.K(47838) + (index + 1).ToString()).CreateDesignTimeInstance(block) as SVM;
            if (property != null)
            {
                property.CanEditText = true;
                property.CanUnsetValue = false;
            }
            return property;
        }

        /// <summary>
        /// Same shape as the first overload, but the choice list comes from the attribute lookup
        /// called with null parameter and device texts.
        /// </summary>
        public static IDesignTimeBlockProperty K(int index, IDesignTimeBlock block, RdmModelManager modelManager, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            SVM? property = new StringBlockPropertyDescriptor(OPS.K(47889) + index.ToString(), OPS.K(47914) + label, OPS.K(9957), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(47955), OPS.K(47628) + label).CreateDesignTimeInstance(block) as SVM;
            if (property != null)
            {
                property.CanEditText = true;
                property.CanUnsetValue = false;
                property.D(JTM.K(modelManager, (string)null, (string)null));
            }
            return property;
        }

        /// <summary>
        /// Enum property defaulting to RdmObserverValueSource.Change, named and labelled with the
        /// same index scheme as the string properties.
        /// </summary>
        public static IDesignTimeBlockProperty K(int index, IDesignTimeBlock block, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            return new EnumBlockPropertyDescriptor<RdmObserverValueSource>(OPS.K(48197) + index.ToString(), OPS.K(48222) + label, RdmObserverValueSource.Change, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(48253), OPS.K(47628) + label).CreateDesignTimeInstance(block);
        }

        /// <summary>
        /// Nullable double property with no default value. M below differs only in the OPS.K keys
        /// for its name and description.
        /// </summary>
        public static IDesignTimeBlockProperty D(int index, IDesignTimeBlock block, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            return new NullableDoubleBlockPropertyDescriptor(OPS.K(48407) + index.ToString(), OPS.K(48434) + label, null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(48461), OPS.K(48633) + label).CreateDesignTimeInstance(block);
        }

        public static IDesignTimeBlockProperty M(int index, IDesignTimeBlock block, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            return new NullableDoubleBlockPropertyDescriptor(OPS.K(48682) + index.ToString(), OPS.K(48709) + label, null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(48736), OPS.K(48633) + label).CreateDesignTimeInstance(block);
        }

        /// <summary>
        /// The text from K(index, label) serves as the port's display name and also as its fifth
        /// constructor argument.
        /// </summary>
        public static IDesignTimePort dxs(int index, IDesignTimeBlock block, string? label = null)
        {
            string portName = JTM.K(index, label);
            return new ObjectPortDescriptor(OPS.K(48904) + index.ToString(), portName, PortDirection.Out, AllowedPortModes.Active, portName, 1, 1).CreateDesignTimePort(block);
        }

        /// <summary>
        /// Prefixes the label with OPS.K(23394). A null label first becomes the default prefix
        /// followed by index + 1.
        /// </summary>
        public static string K(int index, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            return OPS.K(23394) + label;
        }

        /// <summary>
        /// Hidden event out port with a null description. dxu below is identical apart from its
        /// name and label keys.
        /// </summary>
        public static IDesignTimePort dxt(int index, IDesignTimeBlock block, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            IPortDescriptor portDescriptor = new EventOutPortDescriptor(OPS.K(48917) + index.ToString(), OPS.K(48938) + label, null);
            portDescriptor.AddAttributes(new PortHiddenAttribute(true));
            return portDescriptor.CreateDesignTimePort(block);
        }

        public static IDesignTimePort dxu(int index, IDesignTimeBlock block, string? label = null)
        {
            if (label == null) label = OPS.K(45532) + (index + 1).ToString();
            IPortDescriptor portDescriptor = new EventOutPortDescriptor(OPS.K(48957) + index.ToString(), OPS.K(48976) + label, null);
            portDescriptor.AddAttributes(new PortHiddenAttribute(true));
            return portDescriptor.CreateDesignTimePort(block);
        }

        internal static IList<GuidDescriptionPair> K(LayoutModel layoutModel)
        {
            // The list always starts with sh, followed by one pair per layout in enumeration
            // order, so an empty model yields just sh.
            List<GuidDescriptionPair> pairs = new List<GuidDescriptionPair> {sh};
            foreach (Layout layout in layoutModel.Layouts) pairs.Add(new GuidDescriptionPair(layout.ID, layout.Name));
            return pairs;
        }

        internal static IList<GuidDescriptionPair> K(Layout layout)
        {
            List<GuidDescriptionPair> pairs = new List<GuidDescriptionPair> { sh };
            // A null layout yields only sh. Otherwise only groups whose FunctionClass is in sg are
            // added.
            if (layout != null) foreach (LayoutGroup layoutGroup in layout.Groups) if (
                    JTM.sg.Contains<IDeviceFunctionClass>(layoutGroup.FunctionClass))
                    pairs.Add(new GuidDescriptionPair(layoutGroup.ID, layoutGroup.Name));
            return pairs;
        }

        internal static List<string> K(RdmModelManager modelManager, List<RdmIdentifier>? deviceIds = null)
        {
            // A set, so the same parameter reported by several devices or topology elements
            // appears once in the result. A null deviceIds gives an empty list.
            HashSet<string> parameterNames = new HashSet<string>();
            if (deviceIds != null)
                for (int i = 0; i < deviceIds.Count; i++)
                    foreach (RdmTopologyElement topologyElement in modelManager.RunTimeModel.FindTopologyElements(deviceIds[i]).ToList<RdmTopologyElement>())
                        foreach (RdmParameterId rdmParameterId in RdmModelHelper.GetSupportedParameterList(topologyElement, true, false))
                            if (rdmParameterId.IsWellKnownRdmParameterId())
                            {
                                var identifierByPid = RdmStaticDefs.GetIdentifierByPid(rdmParameterId);
                                // A prefix identifier expands to one entry per element carrying
                                // that prefix. Each entry is formatted from the element
                                // identifier, the PID after ReverseBytes, and the trailing number
                                // that K(string) reads from the identifier (-1 if none).
                                if (RdmStaticDefs.IsPrefixIdentifier(identifierByPid))
                                    foreach (RdmElement prefixElement in topologyElement.GetElementsByPrefix(identifierByPid))
                                        parameterNames.Add(string.Format(OPS.K(48993), prefixElement.Identifier, ((ushort)rdmParameterId).ReverseBytes(), K(prefixElement.Identifier)));
                                else
                                    parameterNames.Add(string.Format(OPS.K(49030), identifierByPid, ((ushort)rdmParameterId).ReverseBytes()));
                            }
                            else
                            {
                                // Element name for a custom PID, formatted from OPS.K(80) and the
                                // raw PID value.
                                RdmElement? customElement = topologyElement.GetElement(string.Format(OPS.K(49059), OPS.K(49080), (ushort)rdmParameterId));
                                if (customElement != null)
                                {
                                    RdmAttribute<string>? descriptionAttribute = customElement.GetAttribute(OPS.K(22827)) as RdmAttribute<string>;
                                    // When the description attribute is missing or not a string
                                    // attribute, the null value formats as empty text, and the
                                    // name is left with only the PID part.
                                    parameterNames.Add(string.Format(OPS.K(49030), descriptionAttribute?.Value, ((ushort)rdmParameterId).ReverseBytes()));
                                }
                            }
            return parameterNames.ToList<string>();
        }

        internal static List<string> K(RdmModelManager modelManager, ReadOnlyCollection<RdmIdentifier> deviceIds, string parameterText)
        {
            HashSet<string> attributeNames = new HashSet<string>();
            // Text that UTM.K rejects gives an empty list before any device is looked at.
            if (!UTM.K(parameterText, out UTM parameterValue)) return new List<string>();
            for (int i = 0; i < deviceIds.Count; i++)
                foreach (RdmTopologyElement topologyElement in modelManager.RunTimeModel.FindTopologyElements(deviceIds[i]))
                {
                    // Prefix parameters are looked up by their display name and other parameters
                    // by the identifier mapped from their PID, the same choice made in the
                    // single-device overload below.
                    RdmElement element = (!RdmStaticDefs.IsPrefixIdentifier(parameterValue.DisplayName)) ? topologyElement?.GetElement(RdmStaticDefs.GetIdentifierByPid(parameterValue.RdmParameterId)) : topologyElement?.GetElement(parameterValue.DisplayName);
                    // Hidden elements contribute nothing, and hidden attributes are skipped
                    // individually. The set merges identifiers shared across devices.
                    if (element?.AttributesReadOnly != null && !element.IsHiddenElement)
                        foreach (RdmAttributeBase attribute in element.AttributesReadOnly?.Values)
                            if (!attribute.IsHiddenElement)
                                attributeNames.Add(attribute.Identifier);
                }
            return attributeNames.ToList<string>();
        }

        /// <summary>
        /// Returns attributes only when both texts are given and both parse. Only the first
        /// topology element found for the device is used. Null texts, parse failures, and a missing
        /// or hidden element all give an empty list.
        /// </summary>
        internal static List<string> K(RdmModelManager modelManager, string parameterText = null, string deviceText = null)
        {
            if (parameterText != null && deviceText != null && UTM.K(parameterText, out UTM parameterValue) && RdmDeviceIdWrapper.TryParse(deviceText, out RdmDeviceIdWrapper? deviceId))
            {
                RdmTopologyElement? topologyElement = modelManager.RunTimeModel.FindTopologyElements(deviceId.RdmIdentifier).FirstOrDefault<RdmTopologyElement>();
                RdmElement? element = topologyElement?.GetElement(RdmStaticDefs.IsPrefixIdentifier(parameterValue.DisplayName) ? parameterValue.DisplayName : RdmStaticDefs.GetIdentifierByPid(parameterValue.RdmParameterId));
                HashSet<string> attributeNames = new HashSet<string>();
                if (element?.AttributesReadOnly != null && !element.IsHiddenElement)
                {
                    foreach (RdmAttributeBase attribute in element.AttributesReadOnly?.Values)
                        if (!attribute.IsHiddenElement)
                            attributeNames.Add(attribute.Identifier);
                    return attributeNames.ToList<string>();
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Collects characters from the end of the text until it meets the first character of
        /// OPS.K(45532), the default label prefix, then parses them as an int. If that character
        /// never appears, the whole text is parsed, so "12" gives 12. Null, empty or non-numeric
        /// text gives -1.
        /// </summary>
        internal static int K(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int i;
                string digits = string.Empty;
                for (i = text.Length - 1; i >= 0 && text[i] != OPS.K(45532)[0]; i--)
                    digits = text[i].ToString() + digits;
                // Reuses i as the parse target. A failed parse leaves i at 0, but -1 is still
                // returned below.
                if (int.TryParse(digits, out i)) return i;
            }
            return -1;
        }
    }

    #pragma warning restore
}
