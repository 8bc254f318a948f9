/*
 * Declares the random pulse generator block type: an Enable input, one event output, a Period
 * property giving the mean delay in seconds, and a flag choosing the Beta distribution. The static
 * constructor builds all of them once into the shared Type.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    static class GlintRandomPulseGenBlockType
    {
        #region Block Type

        public static readonly IBlockType Type;

        #endregion

        #region Ports

        public static readonly EventOutPortDescriptor EventPortDescriptor;

        #endregion

        #region Properties

        public static readonly DoubleBlockPropertyDescriptor PulsePeriodDescriptor;

        public static readonly BoolBlockPropertyDescriptor UseBetaDistributionDescriptor;

        #endregion

        static GlintRandomPulseGenBlockType()
        {
            // Ports
            EventPortDescriptor = new EventOutPortDescriptor(
                "out",
                "out",
                null
                );

            // The default period is 1 second; the range attribute added at the end of the
            // constructor bounds it.
            PulsePeriodDescriptor = new DoubleBlockPropertyDescriptor(
                "Period",
                "Period",
                1,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Represents the mean time before an event is generated (in seconds)."
                );

            UseBetaDistributionDescriptor = new BoolBlockPropertyDescriptor(
                "UseBetaDistribution",
                "Use Beta distribution",
                false,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Indicates the distribution method used when generating random events."
                );

            // The Enable input is listed before the event output, and no interchangeable inputs
            // are given.
            IPortDescriptor[] ports = { CommonPortDescriptors.EnableInput, EventPortDescriptor };
            BlockPropertyDescriptor[] properties = { PulsePeriodDescriptor, UseBetaDistributionDescriptor };

            // The type identifier "GlintVariableRandomPulseGen" is the same string the factory's
            // hierarchy entry uses.
            Type = new BlockType(
                "GlintVariableRandomPulseGen",
                "Random Pulse Generator",
                false,
                ports,
                properties
               );

            // Bounds Period to 0.1 through 86400 seconds, so the longest mean interval is one day.
            PulsePeriodDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0.1, 86400d));
        }
    }
}
