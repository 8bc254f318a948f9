/*
 * Describes the Switch Case workflow block and builds the output ports for its cases, each named
 * by a case and carrying either an event or a bool. The static constructor creates the shared port
 * and property descriptors once, before any member is used. A case port's id packs the case name
 * and port kind into one string; the parsers below read both back, so GenerateDynamicPort can
 * rebuild a port from its id alone. The generator and the parsers must agree on that format, so
 * changing one means changing the others.
 */
using System;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static partial class SwitchCaseBlock
    {
        /// <summary>
        /// Block type assembled from the fixed input ports and the three properties; it is set once
        /// in the static constructor.
        /// </summary>
        public static readonly IBlockType Type;
        public static readonly StringPortDescriptor InputPort;
        public static readonly EventOutPortDescriptor DefaultEventPort;
        public static readonly BoolPortDescriptor DefaultBooleanPort;
        public static readonly EnumBlockPropertyDescriptor<SwitchCaseOutputTypes> DefaultPortModeProperty;
        public static readonly StringBlockPropertyDescriptor IgnoredCases;
        public static readonly StringBlockPropertyDescriptor Seperator;

        static SwitchCaseBlock()
        {
            // Required string input; the case name is matched against this value.
            InputPort = new StringPortDescriptor("Input", "Input", PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            DefaultEventPort = new EventOutPortDescriptor("DefaultEventOut", "Default");
            DefaultBooleanPort = new BoolPortDescriptor("DefaultBoolOut", "Default", PortDirection.Out, AllowedPortModes.Active);
            // Defaults to None, meaning no default port kind is chosen until it is set at design
            // time.
            DefaultPortModeProperty = new EnumBlockPropertyDescriptor<SwitchCaseOutputTypes>("DefaultPortMode", "Default port mode", SwitchCaseOutputTypes.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "SwitchCaseDefaultPortModeDescription", null, Array.Empty<IBlockDataType>());
            // Both text properties are hidden from the property grid below, so they are edited
            // only through other means. IgnoredCases starts empty and Seperator starts as ",".
            IgnoredCases = new StringBlockPropertyDescriptor("IgnoredCases", "Ignored cases", "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "SwitchCaseIgnoredCasesDescription", null, Array.Empty<IBlockDataType>());
            Seperator = new StringBlockPropertyDescriptor("Seperator", "Seperator", ",", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "SwitchCaseSeperatorDescription", null, Array.Empty<IBlockDataType>());

            // Only these three inputs are fixed ports; case outputs are made by
            // GenerateDynamicPort from a name or id.
            var ports = new IPortDescriptor[] { CommonPortDescriptors.EventInput, CommonPortDescriptors.EnableInput, InputPort };

            IgnoredCases.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });
            Seperator.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });

            var properties = new BlockPropertyDescriptor[] { DefaultPortModeProperty, IgnoredCases, Seperator };

            Type = new BlockType("SwitchCase", "Switch Case", true, ports, properties, null);
        }

        /// <summary>
        /// Builds the id as "switch-output-{" + name + "{case}:" + "evt" or "bool", the form the
        /// parsers below read back. For example, name "Red" with EventOut gives
        /// "switch-output-{Red{case}:evt". Both and None do not name a single port kind, so they
        /// are rejected.
        /// </summary>
        internal static string GenerateSwitchCaseDynamicOutputPortGuid(string portName, SwitchCaseOutputTypes type)
        {
            if (type == SwitchCaseOutputTypes.Both || type == SwitchCaseOutputTypes.None)
            {
                throw new ArgumentException("SwitchCaseCannotCreatePortWithGenerateDynamicOutputPortGuidError", nameof(type));
            }
            return "switch-output-{" + portName + "{case}:" + (type == SwitchCaseOutputTypes.EventOut ? "evt" : "bool");
        }

        /// <summary>
        /// Only BoolOut and EventOut map to a port class, so Both and None reach the throw at the
        /// end without building an id.
        /// </summary>
        internal static IPortDescriptor GenerateDynamicPort(string portName, SwitchCaseOutputTypes type, string portDescription)
        {
            switch (type)
            {
                case SwitchCaseOutputTypes.BoolOut:
                    return new BoolPortDescriptor(GenerateSwitchCaseDynamicOutputPortGuid(portName, type), portDescription, PortDirection.Out, AllowedPortModes.Active);

                case SwitchCaseOutputTypes.EventOut:
                    return new EventOutPortDescriptor(GenerateSwitchCaseDynamicOutputPortGuid(portName, type), portDescription);
            }
            throw new ArgumentException("SwitchCaseCannotCreatePortWithGenerateDynamicOutputPortGuidError", nameof(type));
        }

        /// <summary>
        /// Reads the type before the name, so an id without "-output-" fails in GetPortTypeFromGuid
        /// before the name is parsed.
        /// </summary>
        internal static IPortDescriptor GenerateDynamicPort(string guid, string portDescription)
        {
            var portType = GetPortTypeFromGuid(guid);
            var portName = GetNameFromGuid(guid);
            return GenerateDynamicPort(portName, portType, portDescription);
        }

        /// <summary>
        /// Takes the text between the first '{' and the next "{case}". For
        /// "switch-output-{Red{case}:evt", '{' is at 14 and "{case}" at 18, giving Substring(15, 3)
        /// = "Red". For "switch-output-{{case}:evt" the name is empty, so the result is false.
        /// </summary>
        internal static bool TryGetNameFromGuid(string guid, out string name)
        {
            name = string.Empty;
            // Null and empty ids are rejected before IndexOf is called on them.
            if (string.IsNullOrEmpty(guid))
                return false;
            var indexOfFirstCurlyBraceOpen = guid.IndexOf('{');
            // When no '{' exists the search starts at 0, and the -1 check below still rejects the
            // id.
            var indexOfClosingCurlyBraceBeforePortType = guid.IndexOf("{case}", indexOfFirstCurlyBraceOpen + 1, StringComparison.Ordinal);

            if (indexOfFirstCurlyBraceOpen == -1 || indexOfClosingCurlyBraceBeforePortType == -1 || indexOfFirstCurlyBraceOpen >= indexOfClosingCurlyBraceBeforePortType)
                return false;
            name = guid.Substring(indexOfFirstCurlyBraceOpen + 1, indexOfClosingCurlyBraceBeforePortType - indexOfFirstCurlyBraceOpen - 1);

            return !string.IsNullOrEmpty(name);
        }

        /// <summary>
        /// These aliases only forward to the generator and parsers, so both sets of names produce
        /// and read the same ids.
        /// </summary>
        internal static string GetPortIdentifier(string portName, SwitchCaseOutputTypes type) => GenerateSwitchCaseDynamicOutputPortGuid(portName, type);

        internal static IPortDescriptor GetEventPortDescriptors(string portName, SwitchCaseOutputTypes type, string portDescription) => GenerateDynamicPort(portName, type, portDescription);

        internal static IPortDescriptor GetEventPortDescriptors(string guid, string portDescription) => GenerateDynamicPort(guid, portDescription);

        internal static string GetEventNameFromIdentifier(string guid) => GetNameFromGuid(guid);

        internal static SwitchCaseOutputTypes GetOutputTypeFromIdentifier(string guid) => GetPortTypeFromGuid(guid);

        /// <summary>
        /// A case port is an output port whose id carries a case name.
        /// </summary>
        internal static bool IsCasePort(string portGuid, out string caseName)
        {
            // Pre-set because && may skip TryGetNameFromGuid, and the out value must still be
            // assigned.
            caseName = string.Empty;
            return CheckIfIsOutputPort(portGuid) && TryGetNameFromGuid(portGuid, out caseName);
        }

        internal static string GetNameFromGuid(string guid)
        {
            // Strict form of TryGetNameFromGuid for callers that expect a well-formed id.
            if (!TryGetNameFromGuid(guid, out var name))
                throw new ArgumentException("SwitchCaseCannotGetNameFromGuidWrongFormattedGuidError", nameof(guid));
            return name;
        }

        /// <summary>
        /// Needs a '{' followed later by some '}' and "-output-" anywhere. For generated ids the
        /// '}' found is the one closing "{case}", e.g. index 23 in "switch-output-{Red{case}:evt".
        /// </summary>
        internal static bool CheckIfIsOutputPort(string portGuid)
        {
            var indexOfCurlyBraceOpen = portGuid.IndexOf('{');
            var indexOfCurlyBraceClose = portGuid.IndexOf('}', indexOfCurlyBraceOpen + 1);
            if (indexOfCurlyBraceOpen == -1 || indexOfCurlyBraceClose == -1 || indexOfCurlyBraceOpen >= indexOfCurlyBraceClose)
                return false;
            var indexOfOutput = portGuid.LastIndexOf("-output-", StringComparison.Ordinal);
            return indexOfOutput != -1;
        }

        internal static SwitchCaseOutputTypes GetPortTypeFromGuid(string guid)
        {
            var indexOfOutput = guid.LastIndexOf("-output-", StringComparison.Ordinal);
            if (indexOfOutput == -1)
            {
                throw new ArgumentException("SwitchCaseCannotGetNameFromGuidWrongFormattedGuidError", nameof(guid));
            }
            // The kind is everything after the first ':' that follows the last "-output-", so
            // ":bool" gives BoolOut.
            var indexOfColon = guid.IndexOf(':', indexOfOutput);
            // With no colon, indexOfColon is -1 and the whole id is compared, which falls through
            // to the throw.
            var type = guid.Substring(indexOfColon + 1);
            switch (type)
            {
                case "evt":
                    return SwitchCaseOutputTypes.EventOut;

                case "bool":
                    return SwitchCaseOutputTypes.BoolOut;
            }
            // Any suffix other than exactly "evt" or "bool", including extra trailing text, ends
            // here.
            throw new ArgumentException("SwitchCasePortTypeUnknownErrorTemplate", nameof(guid));
        }
    }
}
