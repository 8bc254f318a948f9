using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks
{
    /// <summary>
    /// Describes the rectangle visibility control block (RectVisibilityControlBlock), the runtime
    /// block of an ActionPad fader: its visibility input (a port or a property) and fader value
    /// input (a port or a property) go to the fader; its outputs follow the fader's visibility and
    /// value. The type, port and property ids are this tree's own.
    /// </summary>
    internal static class RectVisibilityControlBlockDescriptors
    {
        public static readonly IBlockType BlockKind;

        /// <summary>The visibility input.</summary>
        public static readonly InterchangeableInputDescriptor InputVisible;

        /// <summary>The port of the fader value input; its property has the same identifier.</summary>
        public static readonly DoublePortDescriptor InputFaderValue;

        /// <summary>The fader value input, a port or a property.</summary>
        public static readonly InterchangeableInputDescriptor FaderValue;

        /// <summary>The visibility output.</summary>
        public static readonly BoolPortDescriptor PortVisible;

        /// <summary>The fader value output.</summary>
        public static readonly DoublePortDescriptor PortFaderValue;

        static RectVisibilityControlBlockDescriptors()
        {
            InputVisible = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Visible", "Visible", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Visible", "Visible", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Visible"),
                InterchangeableInputType.Port);
            InputFaderValue = new DoublePortDescriptor("FaderValue", "Fader value", PortDirection.In, AllowedPortModes.Passive);
            FaderValue = new InterchangeableInputDescriptor(
                InputFaderValue,
                new DoubleBlockPropertyDescriptor("FaderValue", "Fader value", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Fader value"),
                InterchangeableInputType.Port);
            PortVisible = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            PortFaderValue = new DoublePortDescriptor("CurrentFaderValue", "Current fader value", PortDirection.Out, AllowedPortModes.Active);

            BlockKind = new BlockType("ApRectVisibilityControl", "Fader", true,
                new IPortDescriptor[] { PortVisible, PortFaderValue },
                new BlockPropertyDescriptor[0],
                new[] { InputVisible, FaderValue });
        }
    }
}
