/*
 * Builds, once, the static description of the "GetJSONStringKey" block type. Its inputs are a
 * JSON-typed dynamic Target port and four Int64 loop ports for start, end, step and current index.
 * Its outputs mirror them: a JSON-typed CurrentItem, four Int64 loop outputs and a
 * validation-finished bool port. An interchangeable output-as-native-value input and two bool
 * block properties complete it. The static constructor creates each descriptor, collects them into
 * three arrays, tags the ports with attributes, and constructs BlockType last from those arrays.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DesignTimeResources;
using SympholightCore.Workflow.Model.Resources.DataTypes;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal static class GetJSONStringKeyBlockType
    {
        /// <summary>
        /// Created last in the static constructor; C# runs that constructor before any static
        /// member is first used, so readers get the finished type.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Pairs a bool port with a bool property, both named by WorkflowConstants'
        /// output-as-native-value constants; the property defaults to true and Port is the selected
        /// InterchangeableInputType.
        /// </summary>
        public static readonly InterchangeableInputDescriptor OutputAsNativeValueInput;

        /// <summary>
        /// Bool block property that defaults to true and is readable at design time and runtime.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor InputResumeBehavior;

        /// <summary>
        /// Separate block property literally named OutputAsNativeValue, also defaulting to true; it
        /// sits in BlockProperties beside the interchangeable input built from the
        /// WorkflowConstants names.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor OutputAsNativeValue;

        /// <summary>
        /// The Target input, typed with JsonNativeDataType.Instance.
        /// </summary>
        private static readonly DynamicPortDescriptor ValueInput;

        /// <summary>
        /// The four Int64 loop inputs follow one pattern: the name equals the display name, and the
        /// trailing arguments are 1, 1.
        /// </summary>
        private static readonly Int64PortDescriptor LoopStartIndex;

        private static readonly Int64PortDescriptor LoopEndIndex;

        private static readonly Int64PortDescriptor LoopStepIndex;

        private static readonly Int64PortDescriptor LoopCurrentIndex;

        /// <summary>
        /// The only dynamic output, typed like Target.
        /// </summary>
        private static readonly DynamicPortDescriptor CurrentItem;

        /// <summary>
        /// Each loop output's port name adds an Output suffix while its display name matches the
        /// input's; for example, LoopStartIndexOutput shows as LoopStartIndex. Inputs and outputs
        /// therefore keep distinct names but share display text.
        /// </summary>
        private static readonly Int64PortDescriptor LoopStartIndexOutput;

        private static readonly Int64PortDescriptor LoopEndIndexOutput;

        private static readonly Int64PortDescriptor LoopStepIndexOutput;

        private static readonly Int64PortDescriptor LoopCurrentIndexOutput;

        /// <summary>
        /// Named with the literal ValidationFinished rather than the WorkflowConstants name used by
        /// the condition block types.
        /// </summary>
        private static readonly BoolPortDescriptor validationFinishedOutput;

        /// <summary>
        /// All eleven ports in one list: five inputs, then six outputs.
        /// </summary>
        private static readonly IPortDescriptor[] PortDescriptors;

        private static readonly InterchangeableInputDescriptor[] InterchangeableInputs;

        private static readonly BlockPropertyDescriptor[] BlockProperties;

        /// <summary>
        /// Initializes static members of the <see cref="GetJSONStringKeyBlockType"/> class.
        /// </summary>
        static GetJSONStringKeyBlockType()
        {
            // The description slot holds an identifier-style string here, where JsonLoopBlockType
            // passes a full sentence.
            InputResumeBehavior = new BoolBlockPropertyDescriptor(
                "InputResumeBehavior",
                "Resume executing block after pause",
                true,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "PortDescription_InputResumeBehavior_GetJSONStringKey",
                null);

            // Target's value type is JsonNativeDataType.Instance, unlike the fixed-type Int64 and
            // bool ports.
            ValueInput = new DynamicPortDescriptor(
                "Target",
                "Target",
                PortDirection.In, AllowedPortModes.Both, null, JsonNativeDataType.Instance);

            // Both halves use the WorkflowConstants names, and the property half defaults to true.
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

            // Each loop input takes AllowedPortModes.Both and the arguments 1, 1; only the names
            // differ.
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

            // CurrentItem carries the same JSON data type as Target.
            CurrentItem = new DynamicPortDescriptor(
                "CurrentItem",
                "CurrentItem",
                PortDirection.Out, AllowedPortModes.Both, null, JsonNativeDataType.Instance);

            // Loop outputs are built in the same order as the inputs: start, end, step, current.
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

            // Plain block property with a fixed display text and an empty description.
            OutputAsNativeValue = new BoolBlockPropertyDescriptor(
                "OutputAsNativeValue",
                "Output native data",
                true,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null);

            // Uses literal names instead of the WorkflowConstants validation-finished constants.
            validationFinishedOutput = new BoolPortDescriptor(
                "ValidationFinished",
                "Validation finished",
                PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

            // Lists every port built above except the interchangeable input's port, which goes
            // into InterchangeableInputs instead.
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

            // Holds the single interchangeable input.
            InterchangeableInputs = new InterchangeableInputDescriptor[]
            {
                OutputAsNativeValueInput,
            };

            // Both standalone bool properties go here; the interchangeable input's own property
            // travels in InterchangeableInputs.
            BlockProperties = new BlockPropertyDescriptor[]
            {
                InputResumeBehavior,
                OutputAsNativeValue
            };

            // The unqueued attribute goes on all eleven ports in PortDescriptors, outputs
            // included; the interchangeable input's port gets no attribute in this constructor.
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

            // Name and display name are both GetJSONStringKey; the type is created only after
            // every attribute is attached.
            BlockType = new BlockType(
                "GetJSONStringKey",
                "GetJSONStringKey",
                true,
                PortDescriptors,
                BlockProperties,
                InterchangeableInputs);
        }
    }
}
