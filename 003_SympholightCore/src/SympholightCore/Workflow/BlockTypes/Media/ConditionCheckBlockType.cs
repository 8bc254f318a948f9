/*
 * Builds, once, the static description of the "RRS" block type. It has a Condition string input
 * and an output-as-native-value bool input, each an interchangeable input pairing a port with a
 * block property. It also has an EvaluatedCondition string output and a validation-finished bool
 * output. The static constructor creates each descriptor, collects them into arrays, attaches port
 * attributes, and creates BlockType last from those arrays. C# runs that constructor before any
 * static member is first used, so readers of the public fields see finished descriptors.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DesignTimeResources;
using SympholightCore.Workflow.Model.Resources.DataTypes;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal static class ConditionCheckBlockType
    {
        /// <summary>
        /// Assigned last in the static constructor, after every descriptor and attribute is in
        /// place.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Pairs the Condition string input port with a Condition string property whose default is
        /// an empty string; Port is the selected InterchangeableInputType.
        /// </summary>
        public static readonly InterchangeableInputDescriptor OpcUaTargetConditionInput;

        /// <summary>
        /// Holds the output-as-native-value input named by WorkflowConstants: a bool port paired
        /// with a bool property that defaults to true.
        /// </summary>
        public static readonly InterchangeableInputDescriptor LibraryInput;

        /// <summary>
        /// Describes the string output named EvaluatedCondition.
        /// </summary>
        private static readonly StringPortDescriptor UndefinedValueOutput;

        /// <summary>
        /// Uses the WorkflowConstants common validation-finished name and display name.
        /// </summary>
        private static readonly BoolPortDescriptor validationFinishedOutput;

        private static readonly IPortDescriptor[] PortDescriptors;

        private static readonly InterchangeableInputDescriptor[] InterchangeableInputs;

        private static readonly BlockPropertyDescriptor[] BlockProperties;

        /// <summary>
        /// Initializes static members of the <see cref="ConditionCheckBlockType"/> class.
        /// </summary>
        static ConditionCheckBlockType()
        {
            // The property half is readable at design time and runtime, and its default value and
            // description are both empty strings.
            OpcUaTargetConditionInput = new InterchangeableInputDescriptor(
                new StringPortDescriptor(
                    "Condition",
                    "Condition",
                    PortDirection.In, AllowedPortModes.Both, null, 1, 1),
                new StringBlockPropertyDescriptor(
                    "Condition",
                    "Condition",
                    "",
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null),
                InterchangeableInputType.Port);

            LibraryInput = new InterchangeableInputDescriptor(
                new BoolPortDescriptor(
                    WorkflowConstants.OutputAsNativeValuePortName,
                    WorkflowConstants.OutputAsNativeValuePortDisplayName,
                    PortDirection.In, AllowedPortModes.Both, null, 1, 1),
                new BoolBlockPropertyDescriptor(
                    WorkflowConstants.OutputAsNativeValuePortName,
                    WorkflowConstants.OutputAsNativeValuePortDisplayName,
                    true,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null),
                InterchangeableInputType.Port);


            UndefinedValueOutput = new StringPortDescriptor(
               "EvaluatedCondition",
               "EvaluatedCondition",
               PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            validationFinishedOutput = new BoolPortDescriptor(
                WorkflowConstants.CommonValidationFinishedPortName,
                WorkflowConstants.CommonValidationFinishedPortDisplayName,
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            // Only the two outputs are listed here; the two input ports reach BlockType through
            // InterchangeableInputs instead.
            PortDescriptors = new IPortDescriptor[]
            {
                UndefinedValueOutput,
                validationFinishedOutput
            };

            InterchangeableInputs = new InterchangeableInputDescriptor[]
            {
                OpcUaTargetConditionInput,
                LibraryInput
            };

            // Empty rather than null, so the type gets no standalone block properties; the
            // Condition and native-value properties come only from the interchangeable inputs.
            BlockProperties = new BlockPropertyDescriptor[]
            {
            };

            // Attributes are attached after the arrays are built but before BlockType is created
            // from them; each interchangeable input's port gets the unqueued attribute.
            OpcUaTargetConditionInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LibraryInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());

            // Both outputs get the resume-after-pause attribute set to ScheduleBlock, and neither
            // input does.
            UndefinedValueOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            validationFinishedOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));

            // Name and display name are both the literal "RRS", followed by true and the three
            // arrays built above.
            BlockType = new BlockType(
                "RRS",
                "RRS",
                true,
                PortDescriptors,
                BlockProperties,
                InterchangeableInputs);
        }
    }
}
