/*
 * Declares the White Cool Shift block type. The static constructor builds a passive Percent input
 * and a Percent output, the mix properties and one interchangeable MinInputPort, then assembles
 * the shared Type. Only MinInput, MaxInput, UseManualMixColor, L1 and L2 go into the type.
 * Output1Max, Output2Start and Offset are created here, and WCSDesignTimeBlock swaps them in for
 * L1 and L2 when UseManualMixColor is turned on. Range attributes are attached to L1, L2, MinInput
 * and MaxInput.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Extensions;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    static partial class WCSBlockType
    {
        #region Type

        public static readonly IBlockType Type;

        #endregion

        #region Properties

        /// <summary>
        /// MinInput and MaxInput bound the accepted input; WCSDesignTimeBlock swaps them whenever
        /// an edit leaves MinInput above MaxInput.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor MinInput;
        public static readonly DoubleBlockPropertyDescriptor MaxInput;
        /// <summary>
        /// L1 and L2 select light sources by number, 1 to 100, and appear only while
        /// UseManualMixColor is false.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor L1;
        public static readonly Int64BlockPropertyDescriptor L2;
        /// <summary>
        /// Output1Max, Output2Start and Offset are the manual-mix alternatives to L1 and L2; their
        /// identifiers are "M", "Shift" and "Offset", not their field names.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor Output1Max;
        public static readonly DoubleBlockPropertyDescriptor Output2Start;
        public static readonly DoubleBlockPropertyDescriptor Offset;
        public static readonly BoolBlockPropertyDescriptor UseManualMixColor;
        #endregion

        #region Interchangeable Inputs

        /// <summary>
        /// A minimum input that can come either from a port or from a property; WCSDesignTimeBlock
        /// clamps its property value into the MinInput to MaxInput range.
        /// </summary>
        public static readonly InterchangeableInputDescriptor MinInputDescriptor;

        #endregion

        static WCSBlockType()
        {
            // Both ports use the identifier "Percent"; they differ in direction, display name and
            // allowed mode, and the input is passive only.
            InputDescriptor = new DoublePortDescriptor(
                "Percent",
                "Mix % [0-100]",
                PortDirection.In,
                AllowedPortModes.Passive
                );

            OutputDescriptor = new DoublePortDescriptor(
                "Percent",
                "Mix %",
                PortDirection.Out,
                AllowedPortModes.Both);

            // Both Percent ports are marked unqueued.
            InputDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            OutputDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());


            MinInput = new DoubleBlockPropertyDescriptor(
                "MinInput",
                "Min Input",
                0,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "The minimum input value of the block.",
                "Specifies the minimum input value."
                );

            MaxInput = new DoubleBlockPropertyDescriptor(
                "MaxInput",
                "Max Input",
                100,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "The maximum input value of the block.",
                "Specifies the maximum input value."
                );

            L1 = new Int64BlockPropertyDescriptor(
                "L1",
                "Mix Source 1",
                1,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Defines the first output light source that is of interest.",
                "Defines how the output is calculated."
                );

            L2 = new Int64BlockPropertyDescriptor(
                "L2",
                "Mix Source 2",
                1,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Defines the second output light source that is of interest. Must not be same as Mix Source 1.",
                "Defines how the output is calculated."
                );

            Output1Max = new DoubleBlockPropertyDescriptor(
                "M",
                "Output 1 Max.",
                1,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Specifies the maximum value of Mix Source 1.",
                "Defines how the output is calculated."
                );

            Output2Start = new DoubleBlockPropertyDescriptor(
                "Shift",
                "Output 2 Start",
                0,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Specifies the starting value to use for Mix Source 2. Said values will shift Mix Source 2 up.",
                "Defines how the output is calculated."
                );

            Offset = new DoubleBlockPropertyDescriptor(
                "Offset",
                "Offset",
                0,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Specifies an offset that is added to the previously calculated values for Mix Source 1 / Source 2.",
                "Increasing values will shift Mix Source 1 up / Mix Source 2 down. Decreasing values will cause the opposite."
                );

            UseManualMixColor = new BoolBlockPropertyDescriptor("UseManualMixColor", "Use manual mix color", false,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "If true, a specific color can be specified on the output.",
                "Specifies how the output is determined.");

            // The port and the property share the identifier "MinInputPort", which
            // WCSDesignTimeBlock uses to look up the property. The input starts in Property mode
            // with a value of 50.
            MinInputDescriptor = new InterchangeableInputDescriptor(
                new DoublePortDescriptor(
                    "MinInputPort",
                    "Min Input Port",
                    PortDirection.In,
                    AllowedPortModes.Both
                    ),
                new DoubleBlockPropertyDescriptor(
                    "MinInputPort",
                    "Min Input Port",
                    50,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    "The value that can be provided by a port instead of a property."
                    ),
                InterchangeableInputType.Property);

            // Enable in and Enable out come first, then the Percent input and output.
            IPortDescriptor[] ports = { CommonPortDescriptors.EnableIn, CommonPortDescriptors.EnableOut, InputDescriptor, OutputDescriptor };
            // Output1Max, Output2Start and Offset are left out here; they exist on a block only
            // after UseManualMixColor is switched on.
            BlockPropertyDescriptor[] properties = { MinInput, MaxInput, UseManualMixColor, L1, L2 };
            InterchangeableInputDescriptor[] inputs = { MinInputDescriptor };

            // Each mix source accepts 1 through 100.
            L1.AddAttributes(new BlockPropertyValueRangeAttribute(1L, 100L));
            L2.AddAttributes(new BlockPropertyValueRangeAttribute(1L, 100L));
            // The lower bound of 0 forbids negative limits. The order of MinInput and MaxInput is
            // not a range rule here; WCSDesignTimeBlock restores it.
            MinInput.AddAttributes(new BlockPropertyValueRangeAttribute(0d, double.MaxValue));
            MaxInput.AddAttributes(new BlockPropertyValueRangeAttribute(0d, double.MaxValue));

            Type = new BlockType(
                "WCS",
                "White Cool Shift",
                false,
                ports,
                properties,
                inputs
               );
        }
    }
}
