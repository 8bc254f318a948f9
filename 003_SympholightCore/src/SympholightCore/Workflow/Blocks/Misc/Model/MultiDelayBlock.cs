/*
 * Defines the static descriptors of the MultiDelay block type: its fixed event, enable and
 * value-out ports, its two block-level properties, and builders for the ports, inputs and
 * properties that a design-time model adds for each trigger index. Each per-index item gets an
 * identifier made of a fixed prefix plus the index, so the model can find, remove and reorder
 * items by string and can read the index back with GetIndexFromHoldTimeInputDescriptorIdentifier.
 * The static constructor builds the block type from the fixed ports and the two properties;
 * per-index items are not part of it.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Describes the Sympholight MultiDelay block.
    /// </summary>
    public static class MultiDelayBlock
    {
        #region Port Descriptors
        /// <summary>
        /// Trigger port.
        /// </summary>
        public static readonly EventInPortDescriptor TriggerPort = new EventInPortDescriptor("TriggerPort", "TriggerPort", null);

        /// <summary>
        /// Elapsed port.
        /// </summary>
        public static readonly EventOutPortDescriptor ElapsedPort = new EventOutPortDescriptor("ElapsedPort", "ElapsedPort", null);

        /// <summary>
        /// Value out port.
        /// </summary>
        public static readonly DynamicPortDescriptor ValueOutPort = new DynamicPortDescriptor("ValueOut", "ValueOut", PortDirection.Out, AllowedPortModes.Both, null,
            new IBlockDataType[] { Int64BlockProperty.Type, DoubleBlockProperty.Type, StringBlockProperty.Type });
        #endregion

        #region Property Descriptors

        /// <summary>
        /// Holds the list of trigger indices, starting as an empty array here; each entry stands
        /// for one set of state, started, hold-time, value and started-enabled items in the
        /// design-time model.
        /// </summary>
        public static readonly IntArrayBlockPropertyDescriptor TriggerIndices = new IntArrayBlockPropertyDescriptor("TriggerIndices", "Trigger Indices", new int[0],
            WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Trigger Indices Enabled?", null);


        /// <summary>
        /// Block-level retrigger choice, defaulting to RetriggerBehavior.Restart.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<RetriggerBehavior> RetriggerBehaviorProperty = new EnumBlockPropertyDescriptor<RetriggerBehavior>("RetriggerBehavior",
            "Retrigger Behavior", RetriggerBehavior.Restart, WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Retrigger Behavior Expanded", "Retrigger Behavior");

        #endregion

        public static double MaxDelayTimeInSeconds;

        /// <summary>
        /// Describes the MultiDelay block. Use this to create design time MultiDelay blocks.
        /// </summary>
        public static readonly IBlockType Type;

        /// <summary>
        /// All static field initializers run before this body, including the prefix strings
        /// declared further down, so every descriptor referenced here already exists.
        /// </summary>
        static MultiDelayBlock()
        {
            // Fixed ports are always present and are not part of the interchangeable inputs that change based on property changes.
            IPortDescriptor[] fixedPorts = { CommonDescriptors.EnablePort, CommonDescriptors.IsEnabledPort, TriggerPort, ElapsedPort, ValueOutPort };

            // Keeps the trigger index list out of the property grid.
            TriggerIndices.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });

            // Only these two properties belong to the type; per-index properties are added to each
            // design-time block by its model.
            List<BlockPropertyDescriptor> propertyDescriptors = new List<BlockPropertyDescriptor>
            {
                TriggerIndices,
                RetriggerBehaviorProperty
            };
            Type = new BlockType(nameof(MultiDelayBlock), "MultiDelay", true, fixedPorts, propertyDescriptors, null);
        }

        /// <summary>
        /// Prefixes for building and parsing per-index identifiers; the model matches items with an
        /// ordinal StartsWith on these, so changing one changes both the identifiers produced and
        /// the matching.
        /// </summary>
        public static string HoldTimeIndexPrefix = "HoldTimeIndex_";
        public static string InputValueIndexPrefix = "InputVoltageIndex_";
        public static string StateIndexPrefix = "StateIndex_";
        public static string StartedIndexPrefix = "StartIndex_";
        public static string StartedEnabledIndexPrefix = "StartedEnableIndex_";
        /// <summary>
        /// Postfixes appended to display names; the model strips HoldTimeDisplayNamePostfix off a
        /// hold-time input's display name to name a started port.
        /// </summary>
        public static string HoldTimeDisplayNamePostfix = "_HoldTime";
        public static string InputValueNamePostfix = "_InputValue";
        public static string StateDisplayNamePostfix = "_State";
        public static string StartedDisplayNamePostfix = "_Started";
        public static string StartedEnabledDisplayNamePostfix = "_StartedEnabled";
        /// <summary>
        /// Cuts off as many characters as the hold-time prefix has and parses the rest, so
        /// "HoldTimeIndex_12" gives 12; the prefix itself is not checked, so callers test
        /// StartsWith first, and a non-numeric remainder makes int.Parse throw FormatException.
        /// </summary>
        public static int GetIndexFromHoldTimeInputDescriptorIdentifier(string identifier)
        {
            string subString = identifier.Substring(HoldTimeIndexPrefix.Length);
            int index = int.Parse(subString);
            return index;
        }

        /// <summary>
        /// Identifier builders for each kind of per-index item; index 4 gives "HoldTimeIndex_4"
        /// here and "StateIndex_4", "StartIndex_4" and so on below.
        /// </summary>
        public static string CreateHoldTimeInputDescriptorIdentifier(int index)
        {
            return HoldTimeIndexPrefix + index;
        }

        public static string CreateValueInputDescriptorIdentifier(int index)
        {
            return InputValueIndexPrefix + index;
        }

        public static string CreateStatePortDescriptorIdentifier(int index)
        {
            return StateIndexPrefix + index;
        }

        public static string CreateStartedPortDescriptorIdentifier(int index)
        {
            return StartedIndexPrefix + index;
        }

        public static string CreateStartedEnabledPropertyDescriptorIdentifier(int index)
        {
            return StartedEnabledIndexPrefix + index;
        }

        /// <summary>
        /// Builds one index's hold-time input, which starts as a hidden double property defaulting
        /// to 1.0 and limited to 0.0 to 86399.999, and can switch to a passive double port with the
        /// same identifier and display name, e.g. "MultiDelay_3_HoldTime" for index 3.
        /// </summary>
        public static InterchangeableInputDescriptor CreateHoldTimeInputDescriptor(int index)
        {
            string identifier = CreateHoldTimeInputDescriptorIdentifier(index);
            string displayName = $"MultiDelay_{index}{HoldTimeDisplayNamePostfix}";
            const double defaultHoldTimeValue = 1.0;
            const string description = "";

            DoubleBlockPropertyDescriptor holdTimeProperty =
                new DoubleBlockPropertyDescriptor(identifier, displayName, defaultHoldTimeValue, WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, null);
            holdTimeProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });

            InterchangeableInputDescriptor holdTimeInput = new InterchangeableInputDescriptor(
                new DoublePortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                holdTimeProperty,
                InterchangeableInputType.Property);

            // Define the value range
            holdTimeInput.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[]
            {
                new BlockPropertyValueRangeAttribute(0.0, 86399.999)
            });
            holdTimeInput.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });


            return holdTimeInput;
        }

        /// <summary>
        /// Builds one index's value input, which starts as a hidden Int64 property defaulting to 0;
        /// the property and the alternative passive port both allow Int64, Double and String, the
        /// same types as ValueOutPort, so the model can give all of them one current type.
        /// </summary>
        public static InterchangeableInputDescriptor CreateValueInputDescriptor(int index)
        {
            string identifier = CreateValueInputDescriptorIdentifier(index);
            string displayName = $"MultiDelay_{index}{InputValueNamePostfix}";
            const long defaultinputValue = 0;
            const string description = "";

            InterchangeableInputDescriptor inputDescriptor = new InterchangeableInputDescriptor(
                new DynamicPortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Passive, null, 1, 1,
                    new IBlockDataType[] { Int64BlockProperty.Type, DoubleBlockProperty.Type, StringBlockProperty.Type }),
                new Int64BlockPropertyDescriptor(identifier, displayName, defaultinputValue, WorkflowPropertyAccess.DesignTimeRuntimeReadable, description,
                    null, new IBlockDataType[] { Int64BlockProperty.Type, DoubleBlockProperty.Type, StringBlockProperty.Type }),
                InterchangeableInputType.Property);

            inputDescriptor.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });


            return inputDescriptor;
        }

        /// <summary>
        /// One active Boolean output per index, e.g. identifier "StateIndex_2" shown as
        /// "MultiDelay_2_State".
        /// </summary>
        public static BoolPortDescriptor CreateStatePortDescriptor(int index)
        {
            return new BoolPortDescriptor(CreateStatePortDescriptorIdentifier(index), $"MultiDelay_{index}{StateDisplayNamePostfix}", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
        }

        /// <summary>
        /// The identifier comes from the index but the display name from the caller's name plus
        /// "_Started", so a name of "MultiDelay_2" gives "MultiDelay_2_Started".
        /// </summary>
        public static EventOutPortDescriptor CreateStartedPortDescriptor(int index, string name)
        {
            return new EventOutPortDescriptor(CreateStartedPortDescriptorIdentifier(index), name + StartedDisplayNamePostfix, null);
        }

        /// <summary>
        /// Builds one index's hidden switch, defaulting to true; when it changes, the model adds or
        /// removes that index's started port.
        /// </summary>
        public static BoolBlockPropertyDescriptor CreateStartedEndabledPropertyDescriptor(int index)
        {
            string displayName = $"MultiDelay_{index}{StartedEnabledDisplayNamePostfix}";
            const string description = "Enable/Disable Trigger";

            BoolBlockPropertyDescriptor startedEnabledProperty =
                new BoolBlockPropertyDescriptor(CreateStartedEnabledPropertyDescriptorIdentifier(index), displayName, true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, null);
            startedEnabledProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });

            return startedEnabledProperty;
        }
    }
}
