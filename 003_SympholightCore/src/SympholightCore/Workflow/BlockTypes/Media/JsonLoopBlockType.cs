/*
 * Builds, once, the static description of the "DRS" block type. Its descriptors match
 * GetJSONStringKeyBlockType port for port: a JSON-typed Target input, four Int64 loop inputs, a
 * JSON-typed CurrentItem output, four Int64 loop outputs and a validation-finished output. It also
 * has an interchangeable output-as-native-value input and two bool block properties. The only
 * differences are the type identifier and the InputResumeBehavior description. The static
 * constructor creates every descriptor, fills three arrays, attaches port attributes, and
 * constructs BlockType last.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DesignTimeResources;
using SympholightCore.Workflow.Model.Resources.DataTypes;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal static class JsonLoopBlockType
    {
        /// <summary>
        /// Assigned at the end of the static constructor, which C# runs before any static member is
        /// first used.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Bool port paired with a bool property, both named by WorkflowConstants'
        /// output-as-native-value constants; the property defaults to true and Port is the selected
        /// InterchangeableInputType.
        /// </summary>
        public static readonly InterchangeableInputDescriptor OutputAsNativeValueInput;

        /// <summary>
        /// Bool block property that defaults to true and is readable at design time and runtime.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor InputResumeBehavior;

        /// <summary>
        /// Separate property literally named OutputAsNativeValue with default true, listed in
        /// BlockProperties beside the interchangeable input.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor OutputAsNativeValue;

        /// <summary>
        /// Target input, typed with JsonNativeDataType.Instance.
        /// </summary>
        private static readonly DynamicPortDescriptor ValueInput;

        /// <summary>
        /// The four Int64 loop inputs use matching name and display name, with trailing arguments
        /// 1, 1.
        /// </summary>
        private static readonly Int64PortDescriptor LoopStartIndex;

        private static readonly Int64PortDescriptor LoopEndIndex;

        private static readonly Int64PortDescriptor LoopStepIndex;

        private static readonly Int64PortDescriptor LoopCurrentIndex;

        /// <summary>
        /// The only dynamic output, carrying the same JSON data type as Target.
        /// </summary>
        private static readonly DynamicPortDescriptor CurrentItem;

        /// <summary>
        /// Loop outputs add an Output suffix to the port name but keep the input's display name;
        /// for example, LoopEndIndexOutput shows as LoopEndIndex.
        /// </summary>
        private static readonly Int64PortDescriptor LoopStartIndexOutput;

        private static readonly Int64PortDescriptor LoopEndIndexOutput;

        private static readonly Int64PortDescriptor LoopStepIndexOutput;

        private static readonly Int64PortDescriptor LoopCurrentIndexOutput;

        /// <summary>
        /// Named with literal ValidationFinished text rather than WorkflowConstants values.
        /// </summary>
        private static readonly BoolPortDescriptor validationFinishedOutput;

        /// <summary>
        /// Eleven ports: five inputs first, then six outputs.
        /// </summary>
        private static readonly IPortDescriptor[] PortDescriptors;

        private static readonly InterchangeableInputDescriptor[] InterchangeableInputs;

        private static readonly BlockPropertyDescriptor[] BlockProperties;

        /// <summary>
        /// Initializes static members of the <see cref="JsonLoopBlockType"/> class.
        /// </summary>
        static JsonLoopBlockType()
        {
            // Here the description slot holds a plain sentence, where GetJSONStringKeyBlockType
            // passes an identifier-style string.
            InputResumeBehavior = new BoolBlockPropertyDescriptor(
                "InputResumeBehavior",
                "Resume executing block after pause",
                true,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Specifies whether the block should execute with the data it received when execution was paused.",
                null);

            // Target's value type comes from JsonNativeDataType.Instance, not a fixed Int64 or
            // bool type.
            ValueInput = new DynamicPortDescriptor(
                "Target",
                "Target",
                PortDirection.In, AllowedPortModes.Both, null, JsonNativeDataType.Instance);

            // Both halves use WorkflowConstants names, and the property half defaults to true.
            OutputAsNativeValueInput = new InterchangeableInputDescriptor(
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

            // Loop inputs differ only by name; each takes AllowedPortModes.Both and 1, 1.
            LoopStartIndex = new Int64PortDescriptor(
                "LoopStartIndex",
                "LoopStartIndex",
                PortDirection.In, AllowedPortModes.Both, null, 1, 1);

            LoopEndIndex = new Int64PortDescriptor(
               "LoopEndIndex",
               "LoopEndIndex",
               PortDirection.In, AllowedPortModes.Both, null, 1, 1);

            LoopStepIndex = new Int64PortDescriptor(
               "LoopStepIndex",
               "LoopStepIndex",
               PortDirection.In, AllowedPortModes.Both, null, 1, 1);

            LoopCurrentIndex = new Int64PortDescriptor(
               "LoopCurrentIndex",
               "LoopCurrentIndex",
               PortDirection.In, AllowedPortModes.Both, null, 1, 1);

            // CurrentItem reuses the JSON data type given to Target.
            CurrentItem = new DynamicPortDescriptor(
                "CurrentItem",
                "CurrentItem",
                PortDirection.Out, AllowedPortModes.Both, null, JsonNativeDataType.Instance);

            // Outputs are built in the same start, end, step, current order as the inputs.
            LoopStartIndexOutput = new Int64PortDescriptor(
                "LoopStartIndexOutput",
                "LoopStartIndex",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            LoopEndIndexOutput = new Int64PortDescriptor(
                "LoopEndIndexOutput",
                "LoopEndIndex",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            LoopStepIndexOutput = new Int64PortDescriptor(
                "LoopStepIndexOutput",
                "LoopStepIndex",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            LoopCurrentIndexOutput = new Int64PortDescriptor(
                "LoopCurrentIndexOutput",
                "LoopCurrentIndex",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            OutputAsNativeValue = new BoolBlockPropertyDescriptor(
                "OutputAsNativeValue",
                "Output native data",
                true,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null);

            validationFinishedOutput = new BoolPortDescriptor(
                "ValidationFinished",
                "Validation finished",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            // Every port built above except the interchangeable input's port, which goes into
            // InterchangeableInputs.
            PortDescriptors = new IPortDescriptor[]
            {
                ValueInput,
                LoopStartIndex,
                LoopEndIndex,
                LoopStepIndex,
                LoopCurrentIndex,
                CurrentItem,
                LoopStartIndexOutput,
                LoopEndIndexOutput,
                LoopStepIndexOutput,
                LoopCurrentIndexOutput,
                validationFinishedOutput
            };

            // The single interchangeable input.
            InterchangeableInputs = new InterchangeableInputDescriptor[]
            {
                OutputAsNativeValueInput,
            };

            // The two standalone bool properties; the interchangeable input's property is carried
            // separately.
            BlockProperties = new BlockPropertyDescriptor[]
            {
                InputResumeBehavior,
                OutputAsNativeValue
            };

            // All eleven listed ports, outputs included, get the unqueued attribute; the
            // interchangeable input's port gets none here.
            ValueInput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopStartIndex.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopEndIndex.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopStepIndex.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopCurrentIndex.AddAttributes(new PortInputValuesUnqueuedAttribute());
            CurrentItem.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopStartIndexOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopEndIndexOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopStepIndexOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            LoopCurrentIndexOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            validationFinishedOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());

            // The six outputs, and no input, get the resume-after-pause attribute set to
            // ScheduleBlock.
            CurrentItem.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            LoopStartIndexOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            LoopEndIndexOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            LoopStepIndexOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            LoopCurrentIndexOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            validationFinishedOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));

            // Name and display name are both the literal "DRS"; the type is built after every
            // attribute is attached.
            BlockType = new BlockType(
                "DRS",
                "DRS",
                true,
                PortDescriptors,
                BlockProperties,
                InterchangeableInputs);
        }
    }
}
