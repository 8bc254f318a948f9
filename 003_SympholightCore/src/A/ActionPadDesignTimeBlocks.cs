/*
 * Defines four workflow block types (a label, a paging content block, a slider and a toggle
 * button) as static descriptor sets, each paired with a design-time block class. Each descriptor
 * class's static constructor creates its port, property and interchangeable-input descriptors,
 * attaches port attributes, groups them into arrays and passes those arrays to a BlockType stored
 * in Definition. The descriptors are static readonly instances, so every block of one type shares
 * the same descriptor objects. The design-time classes add no logic: each forwards its constructor
 * arguments to TargetBasedDesignTimeBlock along with the same fixed 80.0, and nothing here ties a
 * class to its Definition.
 */
namespace A {
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;
    using System;

    internal static partial class ActionPadLabelBlockDescriptors {

        /// <summary>
        /// Block type built last in the static constructor from the two output ports and two
        /// interchangeable inputs below, with null passed for plain properties.
        /// </summary>
        public static readonly IBlockType Definition;

        /// <summary>
        /// Text value that can be set as a design-time property or fed through a port, starting in
        /// Port mode with an empty default.
        /// </summary>
        public static readonly InterchangeableInputDescriptor TextInput;

        public static readonly InterchangeableInputDescriptor EnableInput;

        /// <summary>
        /// Outputs pair with the inputs, text and enable, and are the only entries in the plain
        /// ports array.
        /// </summary>
        public static readonly StringPortDescriptor TextOutput;

        public static readonly BoolPortDescriptor EnableOutput;

        /// <summary>
        /// C# runs this before any static field of the class is first read, so Definition and the
        /// descriptors are never seen as null from outside. Descriptors must exist before the
        /// attribute calls and the BlockType constructor use them.
        /// </summary>
        static ActionPadLabelBlockDescriptors() {
            // The port and property halves use the same two keys, which lets the input switch
            // between port and property form under one identity.
            ActionPadLabelBlockDescriptors.TextInput = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(142236), OPS.K(145127), PortDirection.In, AllowedPortModes.Both), new StringBlockPropertyDescriptor(OPS.K(142236), OPS.K(145127), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadLabelBlockDescriptors.TextOutput = new StringPortDescriptor(OPS.K(145142), OPS.K(145157), PortDirection.Out, AllowedPortModes.Both, null);
            // Enable defaults to true, so an unconnected block stays active. The same keys and
            // default are repeated in ActionPadSliderBlockDescriptors and ActionPadToggleButtonBlockDescriptors, so a change here should be made there too.
            ActionPadLabelBlockDescriptors.EnableInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(OPS.K(142504), OPS.K(142523), PortDirection.In, AllowedPortModes.Both), new BoolBlockPropertyDescriptor(OPS.K(142504), OPS.K(142523), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadLabelBlockDescriptors.EnableOutput = new BoolPortDescriptor(OPS.K(142538), OPS.K(142563), PortDirection.Out, AllowedPortModes.Both, null);
            // Only the outputs go in this array; the inputs reach BlockType separately through
            // interchangeableInputs, so they must not be listed here too.
            IPortDescriptor[] ports = new IPortDescriptor[] {ActionPadLabelBlockDescriptors.TextOutput, ActionPadLabelBlockDescriptors.EnableOutput};
            InterchangeableInputDescriptor[] interchangeableInputs = new InterchangeableInputDescriptor[] {ActionPadLabelBlockDescriptors.TextInput, ActionPadLabelBlockDescriptors.EnableInput};
            // The unqueued attribute goes on the port half of each interchangeable input only; the
            // property half and the two outputs get none in this block.
            ActionPadLabelBlockDescriptors.TextInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // Both outputs use ScheduleBlock for resume-after-pause, so the block is scheduled
            // again when a paused workflow resumes.
            ActionPadLabelBlockDescriptors.TextOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            ActionPadLabelBlockDescriptors.EnableOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            // Every AddAttributes call comes before this constructor, so whatever BlockType reads
            // from the descriptors already carries its attributes. The third argument is true for
            // all four block types here.
            ActionPadLabelBlockDescriptors.Definition = new BlockType(OPS.K(145174), OPS.K(145199), true, ports, null, interchangeableInputs);
        }
    }

    /// <summary>
    /// Design-time counterpart of the label block; it only forwards to the base class, passing the
    /// fixed 80.0 used by all four blocks.
    /// </summary>
    internal class ActionPadLabelDesignTimeBlock : TargetBasedDesignTimeBlock {

        public ActionPadLabelDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : 
                base(model, blockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) {
        }
    }

    /// <summary>
    /// Descriptors for a block with four event inputs and one page-id input and no outputs of any
    /// kind.
    /// </summary>
    internal static class ActionPadContentBlockDescriptors {

        public static readonly IBlockType Definition;

        public static readonly EventInPortDescriptor FirstPageInput;

        public static readonly EventInPortDescriptor PreviousPageInput;

        public static readonly EventInPortDescriptor NextPageInput;

        public static readonly EventInPortDescriptor LastPageInput;

        /// <summary>
        /// Internal rather than public, unlike the other fields here, so only code in this assembly
        /// can reach it.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor PageIdInput;

        /// <summary>
        /// Builds four event inputs, then the page-id input, then the BlockType. The ports array
        /// holds only the event inputs.
        /// </summary>
        static ActionPadContentBlockDescriptors() {
            ActionPadContentBlockDescriptors.FirstPageInput = new EventInPortDescriptor(OPS.K(145592), OPS.K(145611), null);
            ActionPadContentBlockDescriptors.PreviousPageInput = new EventInPortDescriptor(OPS.K(145632), OPS.K(145657), null);
            ActionPadContentBlockDescriptors.NextPageInput = new EventInPortDescriptor(OPS.K(145684), OPS.K(145701), null);
            ActionPadContentBlockDescriptors.LastPageInput = new EventInPortDescriptor(OPS.K(145720), OPS.K(145737), null);
            // Unlike the other interchangeable inputs here, this one starts as a Property and its
            // port allows only Passive mode. The property half also takes an extra key argument
            // that the port half lacks.
            ActionPadContentBlockDescriptors.PageIdInput = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(145756), OPS.K(145769), PortDirection.In, AllowedPortModes.Passive, null), new StringBlockPropertyDescriptor(OPS.K(145756), OPS.K(145769), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(145800)), InterchangeableInputType.Property);
            IPortDescriptor[] ports = new IPortDescriptor[] {ActionPadContentBlockDescriptors.FirstPageInput, ActionPadContentBlockDescriptors.PreviousPageInput, ActionPadContentBlockDescriptors.NextPageInput, ActionPadContentBlockDescriptors.LastPageInput};
            // An empty array is passed here, where ActionPadLabelBlockDescriptors passes null for the properties. Keep
            // whichever form BlockType expects for a block with no settings.
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[0];
            InterchangeableInputDescriptor[] interchangeableInputs = new InterchangeableInputDescriptor[] {ActionPadContentBlockDescriptors.PageIdInput};
            // As in the label block, only the port half of the interchangeable input is marked
            // unqueued; the event inputs get no attributes.
            ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // ports holds only event inputs and properties is empty, so the block's data input
            // comes only through PageIdInput.
            ActionPadContentBlockDescriptors.Definition = new BlockType(OPS.K(145885), OPS.K(145914), true, ports, properties, interchangeableInputs);
        }
    }

    /// <summary>
    /// Design-time class for the paging block, forwarding to the base class with the same fixed
    /// 80.0 as the others.
    /// </summary>
    internal class ActionPadContentDesignTimeBlock : TargetBasedDesignTimeBlock {
        public ActionPadContentDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : 
                base(model, blockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) {
        }
    }

    internal static partial class ActionPadSliderBlockDescriptors {

        public static readonly IBlockType Definition;

        /// <summary>
        /// Plain design-time property, default true, not switchable to a port. It is listed in the
        /// properties array together with SecondFlagProperty.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor FirstFlagProperty;

        public static readonly BoolBlockPropertyDescriptor SecondFlagProperty;

        public static readonly InterchangeableInputDescriptor EnableInput;

        /// <summary>
        /// Dynamic port whose data type is one of the two listed types rather than fixed.
        /// </summary>
        public static readonly DynamicPortDescriptor FaderInput;

        public static readonly DynamicPortDescriptor FaderOutput;

        public static readonly BoolPortDescriptor EnableOutput;

        /// <summary>
        /// Creates the fader ports, the two flag properties and the enable input/output, then
        /// attaches attributes and builds the BlockType.
        /// </summary>
        static ActionPadSliderBlockDescriptors() {
            // This dynamic port accepts either a double or the Int64BlockDataType.Instance type. The matching output
            // below takes the same two types.
            ActionPadSliderBlockDescriptors.FaderInput = new DynamicPortDescriptor(OPS.K(146375), OPS.K(146396), PortDirection.In, AllowedPortModes.Passive, null, new IBlockDataType[] {DoubleBlockProperty.Type, Int64BlockDataType.Instance});
            // The output uses Active mode while the input uses Passive, so the two fader ports
            // differ in mode even though they share their type list.
            ActionPadSliderBlockDescriptors.FaderOutput = new DynamicPortDescriptor(OPS.K(146419), OPS.K(146436), PortDirection.Out, AllowedPortModes.Active, null, new IBlockDataType[] {DoubleBlockProperty.Type, Int64BlockDataType.Instance});
            // The trailing key argument is the fifth constructor argument; the enable property
            // below is built without it.
            ActionPadSliderBlockDescriptors.FirstFlagProperty = new BoolBlockPropertyDescriptor(OPS.K(142584), OPS.K(142651), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(142706));
            ActionPadSliderBlockDescriptors.SecondFlagProperty = new BoolBlockPropertyDescriptor(OPS.K(142920), OPS.K(142971), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(143026));
            ActionPadSliderBlockDescriptors.EnableInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(OPS.K(142504), OPS.K(142523), PortDirection.In, AllowedPortModes.Both), new BoolBlockPropertyDescriptor(OPS.K(142504), OPS.K(142523), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadSliderBlockDescriptors.EnableOutput = new BoolPortDescriptor(OPS.K(142538), OPS.K(142563), PortDirection.Out, AllowedPortModes.Both, null);
            IPortDescriptor[] ports = new IPortDescriptor[] {ActionPadSliderBlockDescriptors.FaderInput, ActionPadSliderBlockDescriptors.FaderOutput, ActionPadSliderBlockDescriptors.EnableOutput};
            // Two plain properties, unlike the label block's null. EnableInput is the only
            // interchangeable input.
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[] {ActionPadSliderBlockDescriptors.FirstFlagProperty, ActionPadSliderBlockDescriptors.SecondFlagProperty};
            InterchangeableInputDescriptor[] interchangeableInputs = new InterchangeableInputDescriptor[] {ActionPadSliderBlockDescriptors.EnableInput};
            ActionPadSliderBlockDescriptors.EnableInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // In this block the unqueued attribute goes on all four ports, outputs included, while
            // the label block puts it on inputs only.
            ActionPadSliderBlockDescriptors.FaderInput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadSliderBlockDescriptors.FaderOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadSliderBlockDescriptors.EnableOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // Of the two outputs, only FaderOutput and EnableOutput get the resume attribute. The input FaderInput does not.
            ActionPadSliderBlockDescriptors.FaderOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            ActionPadSliderBlockDescriptors.EnableOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            // Definition is built last, after every attribute is attached.
            ActionPadSliderBlockDescriptors.Definition = new BlockType(OPS.K(146461), OPS.K(146488), true, ports, properties, interchangeableInputs);
        }
    }

    /// <summary>
    /// Design-time class for the slider; only forwards to the base class with the fixed 80.0.
    /// </summary>
    internal class ActionPadSliderDesignTimeBlock : TargetBasedDesignTimeBlock {

        public ActionPadSliderDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : 
                base(model, blockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) {
        }
    }

    internal static partial class ActionPadToggleButtonBlockDescriptors {

        public static readonly IBlockType Definition;

        /// <summary>
        /// The three text inputs differ only in their keys; each starts in Port mode with an empty
        /// default and is marked unqueued.
        /// </summary>
        public static readonly InterchangeableInputDescriptor FirstTextInput;

        public static readonly InterchangeableInputDescriptor SecondTextInput;

        public static readonly InterchangeableInputDescriptor ThirdTextInput;

        public static readonly EventOutPortDescriptor FirstEventOutput;

        public static readonly EventOutPortDescriptor SecondEventOutput;

        /// <summary>
        /// Boolean input, default true, built like EnableInput but with its own keys; it comes
        /// first in the interchangeable-input array.
        /// </summary>
        public static readonly InterchangeableInputDescriptor ConditionInput;

        public static readonly InterchangeableInputDescriptor EnableInput;

        public static readonly BoolBlockPropertyDescriptor FirstFlagProperty;

        public static readonly BoolBlockPropertyDescriptor SecondFlagProperty;

        /// <summary>
        /// Boolean output port; together with EnableOutput it is one of the two outputs that get
        /// the resume attribute.
        /// </summary>
        public static readonly BoolPortDescriptor bjw;

        public static readonly BoolPortDescriptor EnableOutput;

        /// <summary>
        /// Builds the three text inputs, two event outputs, condition and enable pairs and two flag
        /// properties, then attaches attributes and creates the BlockType.
        /// </summary>
        static ActionPadToggleButtonBlockDescriptors() {
            ActionPadToggleButtonBlockDescriptors.FirstTextInput = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(142215), OPS.K(142236), PortDirection.In, AllowedPortModes.Both), new StringBlockPropertyDescriptor(OPS.K(142215), OPS.K(142236), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadToggleButtonBlockDescriptors.SecondTextInput = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(142245), OPS.K(142278), PortDirection.In, AllowedPortModes.Both), new StringBlockPropertyDescriptor(OPS.K(142245), OPS.K(142278), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadToggleButtonBlockDescriptors.ThirdTextInput = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(142309), OPS.K(142332), PortDirection.In, AllowedPortModes.Both), new StringBlockPropertyDescriptor(OPS.K(142309), OPS.K(142332), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadToggleButtonBlockDescriptors.FirstEventOutput = new EventOutPortDescriptor(OPS.K(146807), OPS.K(146838), null);
            ActionPadToggleButtonBlockDescriptors.SecondEventOutput = new EventOutPortDescriptor(OPS.K(146859), OPS.K(146888), null);
            // Port and property share the same two keys, so switching the condition between port
            // and property keeps one identity; the default is true.
            ActionPadToggleButtonBlockDescriptors.ConditionInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(OPS.K(142453), OPS.K(142468), PortDirection.In, AllowedPortModes.Both), new BoolBlockPropertyDescriptor(OPS.K(142453), OPS.K(142468), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadToggleButtonBlockDescriptors.bjw = new BoolPortDescriptor(OPS.K(142479), OPS.K(122697), PortDirection.Out, AllowedPortModes.Both, null);
            ActionPadToggleButtonBlockDescriptors.EnableInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(OPS.K(142504), OPS.K(142523), PortDirection.In, AllowedPortModes.Both), new BoolBlockPropertyDescriptor(OPS.K(142504), OPS.K(142523), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable), InterchangeableInputType.Port);
            ActionPadToggleButtonBlockDescriptors.EnableOutput = new BoolPortDescriptor(OPS.K(142538), OPS.K(142563), PortDirection.Out, AllowedPortModes.Both, null);
            // This shares its name and label keys with ActionPadSliderBlockDescriptors.FirstFlagProperty but uses a different
            // extra key (143645 instead of 142706). SecondFlagProperty keeps the same extra key in
            // both blocks.
            ActionPadToggleButtonBlockDescriptors.FirstFlagProperty = new BoolBlockPropertyDescriptor(OPS.K(142584), OPS.K(142651), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(143645));
            ActionPadToggleButtonBlockDescriptors.SecondFlagProperty = new BoolBlockPropertyDescriptor(OPS.K(142920), OPS.K(142971), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(143026));
            // Port order here is bjw, then SecondEventOutput before FirstEventOutput, then EnableOutput.
            // This is not declaration order, and whatever reads this array sees this order.
            IPortDescriptor[] ports = new IPortDescriptor[] {ActionPadToggleButtonBlockDescriptors.bjw, ActionPadToggleButtonBlockDescriptors.SecondEventOutput, ActionPadToggleButtonBlockDescriptors.FirstEventOutput, ActionPadToggleButtonBlockDescriptors.EnableOutput};
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[] {ActionPadToggleButtonBlockDescriptors.FirstFlagProperty, ActionPadToggleButtonBlockDescriptors.SecondFlagProperty};
            // Order is condition, the three texts, then enable, and code reading this array sees
            // the inputs in that order.
            InterchangeableInputDescriptor[] interchangeableInputs = new InterchangeableInputDescriptor[] {ActionPadToggleButtonBlockDescriptors.ConditionInput, ActionPadToggleButtonBlockDescriptors.FirstTextInput, ActionPadToggleButtonBlockDescriptors.SecondTextInput, ActionPadToggleButtonBlockDescriptors.ThirdTextInput, ActionPadToggleButtonBlockDescriptors.EnableInput};
            // All five interchangeable inputs get the unqueued attribute on their port half; the
            // plain ports get none here.
            ActionPadToggleButtonBlockDescriptors.ConditionInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadToggleButtonBlockDescriptors.FirstTextInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadToggleButtonBlockDescriptors.SecondTextInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadToggleButtonBlockDescriptors.ThirdTextInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            ActionPadToggleButtonBlockDescriptors.EnableInput.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // The two event outputs get no resume attribute, so only the boolean outputs are
            // covered by ScheduleBlock on resume.
            ActionPadToggleButtonBlockDescriptors.EnableOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            ActionPadToggleButtonBlockDescriptors.bjw.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            // Built after every attribute call, so the BlockType sees the final attributes on all
            // descriptors.
            ActionPadToggleButtonBlockDescriptors.Definition = new BlockType(OPS.K(146907), OPS.K(146946), true, ports, properties, interchangeableInputs);
        }
    }

    /// <summary>
    /// Design-time class for the toggle button; like the other three it forwards all arguments plus
    /// the fixed 80.0 to TargetBasedDesignTimeBlock.
    /// </summary>
    internal class ActionPadToggleButtonDesignTimeBlock : TargetBasedDesignTimeBlock {

        public ActionPadToggleButtonDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : 
                base(model, blockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) {
        }
    }
}
