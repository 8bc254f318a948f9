/*
 * Declares the shared descriptors of the DALI group target block: Result and Error event outputs,
 * OnOnly and RampGradient properties, and an On boolean output created in the static constructor.
 * The static constructor runs after the field initializers. It can therefore combine the finished
 * descriptors into the BlockType that factories and design-time blocks refer to.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal static partial class DaliGroupTargetBlockDescriptors
    {
        /// <summary>
        /// Assigned only in the static constructor, so any access first runs that constructor and
        /// sees the complete type.
        /// </summary>
        public static readonly IBlockType BlockType;

        public static readonly EventOutPortDescriptor ResultPort = new EventOutPortDescriptor(
            DaliResources.ResultName,
            DaliResources.ResultDescription,
            null);

        public static readonly EventOutPortDescriptor ErrorPort = new EventOutPortDescriptor(
            DaliResources.ErrorName,
            DaliResources.ErrorDescription,
            null);

        public static readonly BoolBlockPropertyDescriptor OnOnlyProperty = new BoolBlockPropertyDescriptor(
            DaliResources.OnOnlyPropertyName,
            DaliResources.OnOnlyPropertyName,
            true,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            DaliResources.OnOnlyPropertyCategory);

        public static readonly DoubleBlockPropertyDescriptor RampGradientProperty = new DoubleBlockPropertyDescriptor(
            DaliResources.TargetRampGradientPropertyName,
            DaliResources.TargetRampGradientPropertyDescription,
            120.0,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            DaliResources.TargetRampGradientPropertyCategory);

        static DaliGroupTargetBlockDescriptors()
        {
            OnValuePort = new BoolPortDescriptor(
                DaliResources.TargetOnPortName,
                DaliResources.TargetOnPortDescription,
                PortDirection.Out,
                AllowedPortModes.Active,
                null,
                1, 1);
            // Limits ramp gradient to 0.001 and above with no upper bound, which excludes zero and
            // negative values. The default of 120.0 lies inside this range.
            RampGradientProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0.001, double.PositiveInfinity) });
            var portDescriptors = new IPortDescriptor[] { OnValuePort, ResultPort, ErrorPort };
            var blockPropertyDescriptors = new BlockPropertyDescriptor[] { OnOnlyProperty, RampGradientProperty };

            BlockType = new BlockType(
                DaliResources.TargetGroupBlockType,
                DaliResources.TargetGroupBlockTypeDescription,
                false,
                portDescriptors,
                blockPropertyDescriptors);
        }
    }
}
