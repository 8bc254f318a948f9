/*
 * Defines two outline block families for hardware configuration. The input part builds the
 * "MotionSensorOutline" block type, a design-time block exposing one bool out port per digital
 * input bus interface of its target, and the provider that creates those blocks; an abstract
 * provider base forwards its arguments to HardwareConfigurationTargetProvider. The output part
 * builds the "OutputOutline" block type with debounce and wake-me properties and gathers helpers
 * that turn port numbers into identifiers and parse them back. Each builder concatenates a prefix
 * with a number and each parser strips that prefix by length, so both sides must share the prefix.
 */
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.DigitalInput.Topology;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System.Linq;

namespace SympholightCore.HardwareConfiguration
{
    #region Input

    internal static partial class InputOutlineBlock
    {
        public static string OutlineTag;

        public static readonly IBlockType BlockType;

        /// <summary>
        /// Appends the decimal number to PortIdBase; port 3 yields PortIdBase followed by "3".
        /// </summary>
        public static string InputOutlinePortNumberToPortId(int i)
        {
            return PortIdBase + i;
        }

        /// <summary>
        /// Creates a BoolPortDescriptor for an input port number
        /// </summary>
        public static BoolPortDescriptor CreateInputOutlinePort(int portNumber)
        {
            // Input ports are bool outputs shown as "Input n", and each carries a PushPortValue
            // resume-after-pause attribute.
            var boolPortDescriptor = new BoolPortDescriptor(InputOutlinePortNumberToPortId(portNumber), "Input " + portNumber, PortDirection.Out, AllowedPortModes.Active, null);
            boolPortDescriptor.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            return boolPortDescriptor;
        }

        static InputOutlineBlock()
        {
            // The type declares no static ports; every input port is added per instance from the
            // target's digital inputs.
            BlockType = new GeneratedBlockType(
                    "MotionSensorOutline",
                    "MotionSensorOutline",
                    false,
                    null,
                    null,
                    null);
        }
    }

    internal sealed class InputOutlineDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        private readonly HardwareConfigurationTargetProvider m_targetProvider;
        /// <summary>
        /// Number of input ports the block currently has; OnTargetIdChanged compares it with the
        /// new target's interface count to decide which ports to keep or add.
        /// </summary>
        private int m_inputCount;

        public InputOutlineDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId,
            string targetType, HardwareConfigurationTargetProvider targetProvider, double locationX, double locationY,
            System.Guid id, System.Guid groupId, WorkflowScheduleModes scheduleMode, System.Guid profileId)
            : base(owner, InputOutlineBlock.BlockType, targetId,
                targetType, locationX, locationY, id, groupId, scheduleMode, profileId, 80)
        {
            m_targetProvider = targetProvider;
            // Only the number of digital input bus interfaces is used, not their contents.
            var digitalInputBusInterfaces = m_targetProvider.FindBusInterfaces(targetId, DigitalInputBusInterface.Type);
            // The null-conditional comparison is false when the lookup returns null, so a target
            // with no interfaces leaves the block without input ports and the count at 0.
            if (digitalInputBusInterfaces?.Count > 0)
            {
                var descriptors = new List<IPortDescriptor>(digitalInputBusInterfaces.Count);
                // One port per interface, numbered 1 through Count in creation order.
                for (var i = 1; i <= digitalInputBusInterfaces.Count; i++)
                {
                    descriptors.Add(InputOutlineBlock.CreateInputOutlinePort(i));
                }
                var ports = CreateDesignTimePorts(descriptors);
                AddPorts(ports);
                m_inputCount = digitalInputBusInterfaces.Count;
            }
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            if (m_targetProvider != null)
            {
                // Starts from every port that is not an input port, so those survive a target
                // change unchanged.
                var updatedPorts = new List<IDesignTimePort>(Ports.Where(p => !p.PortDescriptor.Identifier.StartsWith(InputOutlineBlock.PortIdBase, System.StringComparison.Ordinal)));

                var collection3 = m_targetProvider.FindBusInterfaces(newTargetId, DigitalInputBusInterface.Type);
                if (collection3 != null)
                {
                    var digitalInputBusInterfaceCount = collection3.Count;
                    // Keeps existing input ports up to the smaller of the old and new counts;
                    // going from 4 inputs to 2 keeps Input 1 and Input 2.
                    updatedPorts.AddRange(Ports.Where(p => p.PortDescriptor.Identifier.StartsWith(InputOutlineBlock.PortIdBase, System.StringComparison.Ordinal)).Take(System.Math.Min(m_inputCount, digitalInputBusInterfaceCount)));

                    if (m_inputCount < digitalInputBusInterfaceCount)
                    {
                        var descriptors = new List<IPortDescriptor>();
                        // Only missing numbers are created: going from 2 to 4 adds Input 3 and
                        // Input 4 after the kept ports.
                        for (var i = m_inputCount + 1; i <= digitalInputBusInterfaceCount; i++)
                        {
                            descriptors.Add(InputOutlineBlock.CreateInputOutlinePort(i));
                        }
                        updatedPorts.AddRange(CreateDesignTimePorts(descriptors));
                    }
                    m_inputCount = digitalInputBusInterfaceCount;
                }
                else
                {
                    // A null lookup drops every input port, since none were added to updatedPorts.
                    m_inputCount = 0;
                }
                // Runs in both branches, replacing the whole port list.
                SetPorts(updatedPorts);
            }
        }
    }

    /// <summary>
    /// Offers motion-sensor targets and creates InputOutlineDesignTimeBlock instances for them.
    /// </summary>
    internal sealed class InputOutlineProvider : HardwareConfigurationTargetProvider
    {
        public InputOutlineProvider(Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager devicesManager,
                    HardwareConfigurationResources resources, IEnumerable<ISystemDeviceType> filterDeviceTypes,
            IDesignTimeWorkflowModel model,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget)
            : base(InputOutlineBlock.BlockType, devicesManager, resources, filterDeviceTypes, model, synchronizationTarget, Hierarchy)
        {
        }

        /// <summary>
        /// Initialized before it is read as a base constructor argument; reading
        /// BlockType.DisplayName here runs InputOutlineBlock's static constructor first.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("Generic", InputOutlineBlock.BlockType.DisplayName, 100, 4, string.Empty, "Motion Sensor  Configuration", true, true, false);

        protected override IDesignTimeBlock CreateDesignTimeInstance(IDesignTimeWorkflowModel owner, string targetId, double locationX,
            double locationY, System.Guid id, System.Guid groupId, WorkflowScheduleModes scheduleMode, System.Guid profileId)
        {
            return new InputOutlineDesignTimeBlock(owner, targetId, GetTargetTypeValue(targetId), this, locationX, locationY, id, groupId, scheduleMode,
                profileId);
        }
    }

    /// <summary>
    /// Passes every argument unchanged to HardwareConfigurationTargetProvider and adds no behaviour
    /// of its own.
    /// </summary>
    internal abstract class OutlineTargetProviderBase : HardwareConfigurationTargetProvider
    {
        internal OutlineTargetProviderBase(IBlockType blockType,
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager devicesManager,
            HardwareConfigurationResources resources, IEnumerable<ISystemDeviceType> filterDeviceTypes,
            IDesignTimeWorkflowModel model,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget,
            HierarchyElement visualHierarchy)
            : base(blockType, devicesManager, resources, filterDeviceTypes, model, synchronizationTarget, visualHierarchy)
        {
        }
    }

    #endregion

    #region Output

    internal static partial class OutputOutlineBlock
    {
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Defaults to 40000 ms; its allowed range is attached in the static constructor.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor DebounceTimePropertyDescriptor = new Int64BlockPropertyDescriptor("DebounceTime", "Debounce Time", 40000, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The time to wait after turning the lights off before turning the lights back on when the detector is triggered, in milliseconds. This prevents chatter from momentary triggers", OutputPortsGroup);
        public static readonly BoolBlockPropertyDescriptor AffectsWakeMeProperty = new BoolBlockPropertyDescriptor("AffectsWakeMe", "Affects Wake Me", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "When WakeMe output is used, if set to true, will set it to the motion state", OutputPortsGroup);

        public static readonly EventInPortDescriptor SynchronizeOutputEvent = new EventInPortDescriptor("SynchronizeOutput", "Synchronize Output", OutputPortsGroup);

        public static string OutputPort1PortId;
        public static string OutputPort2PortId;
        public static string HistoryLength1PortId;
        public static string HistoryLength2PortId;
        public static string DebounceTime1PortId;
        public static int FirstOutputNumber;
        public static int SecondOutputNumber;
        public static string DebounceTime2PortId;
        public static string AffectsWakeMePortId;
        public static string HistoryLengthStripNumberPropertyPortIdBase;
        public static string DebounceTimeStripNumberPropertyPortIdBase;
        public static string AffectsWakeMePropertyIdBase;
        public static string TilePortId;
        public static string PowerStripPortId;
        public static string SynchronizeOutputPortId;

        static OutputOutlineBlock()
        {
            var ports = new IPortDescriptor[] { CommonOutlinePorts.FirstPortDescriptor, CommonOutlinePorts.SecondPortDescriptor };
            // Limits the debounce time to 1 through 10,000,000 ms; static field initializers run
            // before this body, so the descriptor already exists.
            DebounceTimePropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(1L, 10000000L));
            var properties = new BlockPropertyDescriptor[] { AffectsWakeMeProperty, DebounceTimePropertyDescriptor };
            // The block type combines the two common outline ports with both properties, wake-me
            // first.
            BlockType = new GeneratedBlockType("OutputOutline", "Output Outline", false, ports, properties, null);
        }

        /// <summary>
        /// Same scheme as the input helper; PortIdToOutputOutlinePortNumber reverses it.
        /// </summary>
        public static string OutputOutlinePortNumberToPortId(int i)
        {
            return PortIdBase + i;
        }

        public static int PortIdToOutputOutlinePortNumber(string portId)
        {
            // Strips the prefix by length without checking it matches; the rest must be a plain
            // integer or int.Parse throws, so OutputOutlinePortNumberToPortId(5) parses back to 5.
            string s = portId.Substring(PortIdBase.Length);
            return int.Parse(s);
        }

        public static string HistoryLengthPortNumberToPortId(int i)
        {
            return sHistoryLengthStripNumberPropertyIdBase + i;
        }

        /// <summary>
        /// Each remaining PortIdTo helper works the same way with its own prefix field, which is
        /// the same field its matching builder uses.
        /// </summary>
        public static int PortIdToHistoryLengthPortNumber(string portId)
        {
            string s = portId.Substring(sHistoryLengthStripNumberPropertyIdBase.Length);
            return int.Parse(s);
        }

        public static string DebounceTimePortNumberToPortId(int i)
        {
            return sDebounceTimeStripNumberPropertyIdBase + i;
        }

        public static string AffectsWakeMePropertyNumberToPortId(int i)
        {
            return sAffectsWakeMePropertyIdBase + i;
        }

        public static int PortIdToAffectsWakeMePortNumber(string portId)
        {
            string s = portId.Substring(sAffectsWakeMePropertyIdBase.Length);
            return int.Parse(s);
        }

        public static string TilePortNumberToPortId(int i)
        {
            return sTilePropertyIdBase + i;
        }

        public static int PortIdToTilePortNumber(string portId)
        {
            string s = portId.Substring(sTilePropertyIdBase.Length);
            return int.Parse(s);
        }

        public static string PowerStripPortNumberToPortId(int i)
        {
            return sPowerStripNumberPropertyIdBase + i;
        }

        public static int PortIdToPowerStripPortNumber(string portId)
        {
            string s = portId.Substring(sPowerStripNumberPropertyIdBase.Length);
            return int.Parse(s);
        }

        public static int PortIdToDebounceTimePortNumber(string portId)
        {
            string s = portId.Substring(sDebounceTimeStripNumberPropertyIdBase.Length);
            return int.Parse(s);
        }

        public static string GetTriggerAboveTimePropertyPortId(int stripNumber, string suffix)
        {
            // The suffix follows the strip number directly: strip 2 gives sOutputsTat, then "2",
            // then the suffix.
            return sOutputsTat + stripNumber + suffix;
        }

        public static string GetTriggerAboveTimePropertyDisplayName(int stripNumber, string suffix)
        {
            // The display name places the suffix between sSuffixOpen and sSuffixClose after the
            // strip number.
            return sOutputsTatName + stripNumber + sSuffixOpen + suffix + sSuffixClose;
        }

        public static int GetStripNumberFromTriggerAboveTimePortId(string portId)
        {
            string s = portId.Substring(sOutputsTat.Length);
            // ParseLeadingNumber reads only the digits after the prefix, so the suffix is ignored;
            // a suffix starting with a digit would be read as part of the strip number.
            return ParseLeadingNumber(s);
        }

        public static string GetTriggerBelowTimePropertyPortId(int stripNumber, string suffix)
        {
            return sOutputsTbt + stripNumber + suffix;
        }

        public static string GetTriggerBelowTimePropertyDisplayName(int stripNumber, string suffix)
        {
            return sOutputsTbtName + stripNumber + sSuffixOpen + suffix + sSuffixClose;
        }

        public static int GetStripNumberFromTriggerBelowTimePortId(string portId)
        {
            string s = portId.Substring(sOutputsTbt.Length);
            // Same parse as the trigger-above case, using the trigger-below prefix.
            return ParseLeadingNumber(s);
        }

        public static string GetPropertySuffix(string portId)
        {
            // Returns the suffix from the first occurrence of the marker, marker included; if the
            // marker is absent IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            return portId.Substring(portId.IndexOf(sPropertySuffixMarker, System.StringComparison.Ordinal));
        }

        /// <summary>
        /// Parses the run of digits at the start of text, so "12" followed by a suffix gives 12.
        /// </summary>
        public static int ParseLeadingNumber(string text)
        {
            int length = 0;
            // char.IsNumber also accepts non-ASCII numeric characters that int.Parse can reject.
            while (length < text.Length && char.IsNumber(text[length]))
            {
                length++;
            }
            text = text.Substring(0, length);
            // An empty run, such as text starting with a letter, makes int.Parse throw
            // FormatException, and a run too large for int throws OverflowException.
            return int.Parse(text);
        }
    }

    #endregion
}
