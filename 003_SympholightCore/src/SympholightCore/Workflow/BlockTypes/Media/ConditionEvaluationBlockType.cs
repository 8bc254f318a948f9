/*
 * Builds, once, the static description of the "ORS" block type. It has the same ports as
 * ConditionCheckBlockType: a Condition string input, an output-as-native-value bool input, and
 * EvaluatedCondition and validation-finished outputs. The static constructor creates the
 * descriptors, gathers them into a port array and an interchangeable-input array, attaches port
 * attributes, and constructs BlockType last. Unlike the condition-check type it keeps no
 * block-property array and passes null in that position.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DesignTimeResources;
using SympholightCore.Workflow.Model.Resources.DataTypes;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal static class ConditionEvaluationBlockType
    {
        /// <summary>
        /// Set at the end of the static constructor, once the arrays it is built from are complete
        /// and every port has its attributes.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Pairs a Condition string port with a Condition string property that defaults to an empty
        /// string; Port is the selected InterchangeableInputType.
        /// </summary>
        public static readonly InterchangeableInputDescriptor OpcUaTargetConditionInput;

        /// <summary>
        /// Holds the output-as-native-value bool input from WorkflowConstants, whose property half
        /// defaults to true.
        /// </summary>
        public static readonly InterchangeableInputDescriptor LibraryInput;

        /// <summary>
        /// Describes the string output named EvaluatedCondition.
        /// </summary>
        private static readonly StringPortDescriptor UndefinedValueOutput;

        /// <summary>
        /// Named with the WorkflowConstants common validation-finished constants.
        /// </summary>
        private static readonly BoolPortDescriptor validationFinishedOutput;

        private static readonly IPortDescriptor[] PortDescriptors;

        private static readonly InterchangeableInputDescriptor[] InterchangeableInputs;

        /// <summary>
        /// Initializes static members of the <see cref="ConditionEvaluationBlockType"/> class.
        /// </summary>
        static ConditionEvaluationBlockType()
        {
            // Property access is DesignTimeRuntimeReadable; the default value and description are
            // empty strings.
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

            // Created before LibraryInput here, but the arrays below set the order in which ports
            // are listed.
            UndefinedValueOutput = new StringPortDescriptor(
                "EvaluatedCondition",
                "EvaluatedCondition",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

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

            validationFinishedOutput = new BoolPortDescriptor(
                WorkflowConstants.CommonValidationFinishedPortName,
                WorkflowConstants.CommonValidationFinishedPortDisplayName,
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            // Holds only the outputs: EvaluatedCondition first, then validation finished.
            PortDescriptors = new IPortDescriptor[]
            {
                UndefinedValueOutput,
                validationFinishedOutput
            };

            // Both inputs are listed here, so their port and property forms travel together into
            // BlockType.
            InterchangeableInputs = new InterchangeableInputDescriptor[]
            {
                OpcUaTargetConditionInput,
                LibraryInput
            };

            // Each input's port gets the unqueued attribute before BlockType is created.
            OpcUaTargetConditionInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LibraryInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());

            // Only the outputs get the resume-after-pause attribute, set to ScheduleBlock.
            UndefinedValueOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            validationFinishedOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));

            // Passes null for block properties; the Condition and native-value properties reach
            // BlockType only through InterchangeableInputs.
            BlockType = new BlockType(
                "ORS",
                "ORS",
                true,
                PortDescriptors,
                null,
                InterchangeableInputs);
        }
    }
}
