using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// Describes the rectangle block (RectBlock), the runtime block of an ActionPad colour picker wheel:
    /// its colour input (whole, or red, green, blue and alpha as bytes) and its visibility input
    /// (a port or a property) go to the control; its outputs follow the control's colour (whole
    /// and per component) and visibility. The type, port and property ids are this tree's own.
    /// </summary>
    internal static class RectBlockType
    {
        /// <summary>The block type.</summary>
        public static readonly IBlockType BlockType;

        /// <summary>The colour input.</summary>
        public static readonly DataPortDescriptor<ProPhotoColor, ProPhotoColor> ColorPort;

        /// <summary>The red, green, blue and alpha inputs (0 to 255).</summary>
        public static readonly Int64PortDescriptor RedPort;
        public static readonly Int64PortDescriptor GreenPort;
        public static readonly Int64PortDescriptor BluePort;
        public static readonly Int64PortDescriptor AlphaPort;

        /// <summary>The visibility input.</summary>
        public static readonly InterchangeableInputDescriptor VisibleInput;

        /// <summary>The visibility output.</summary>
        public static readonly BoolPortDescriptor IsVisiblePort;

        /// <summary>The colour output.</summary>
        public static readonly DataPortDescriptor<ProPhotoColor, ProPhotoColor> CurrentColorPort;

        /// <summary>The red, green, blue and alpha outputs (0 to 255).</summary>
        public static readonly Int64PortDescriptor CurrentRedPort;
        public static readonly Int64PortDescriptor CurrentGreenPort;
        public static readonly Int64PortDescriptor CurrentBluePort;
        public static readonly Int64PortDescriptor CurrentAlphaPort;

        static RectBlockType()
        {
            ColorPort = new ColorPortDescriptor("Color", "Color", PortDirection.In, AllowedPortModes.Passive);
            RedPort = new Int64PortDescriptor("Red", "Red", PortDirection.In, AllowedPortModes.Passive);
            GreenPort = new Int64PortDescriptor("Green", "Green", PortDirection.In, AllowedPortModes.Passive);
            BluePort = new Int64PortDescriptor("Blue", "Blue", PortDirection.In, AllowedPortModes.Passive);
            AlphaPort = new Int64PortDescriptor("Alpha", "Alpha", PortDirection.In, AllowedPortModes.Passive);
            VisibleInput = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Visible", "Visible", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Visible", "Visible", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Visible"),
                InterchangeableInputType.Port);
            IsVisiblePort = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            CurrentColorPort = new ColorPortDescriptor("CurrentColor", "Current color", PortDirection.Out, AllowedPortModes.Active);
            CurrentRedPort = new Int64PortDescriptor("CurrentRed", "Current red", PortDirection.Out, AllowedPortModes.Active);
            CurrentGreenPort = new Int64PortDescriptor("CurrentGreen", "Current green", PortDirection.Out, AllowedPortModes.Active);
            CurrentBluePort = new Int64PortDescriptor("CurrentBlue", "Current blue", PortDirection.Out, AllowedPortModes.Active);
            CurrentAlphaPort = new Int64PortDescriptor("CurrentAlpha", "Current alpha", PortDirection.Out, AllowedPortModes.Active);

            BlockType = new BlockType("ApRectBlock", "Rectangle", true,
                new IPortDescriptor[] { ColorPort, RedPort, GreenPort, BluePort, AlphaPort, IsVisiblePort, CurrentColorPort, CurrentRedPort, CurrentGreenPort, CurrentBluePort, CurrentAlphaPort },
                new BlockPropertyDescriptor[0],
                new[] { VisibleInput });
        }

        /// <summary>A port carrying a colour.</summary>
        private sealed class ColorPortDescriptor : DataPortDescriptor<ProPhotoColor, ProPhotoColor>
        {
            public ColorPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes)
                : base(identifier, displayName, direction, portModes, null, 1, 1, A.ProPhotoColorBlockProperty.DataType)
            {
            }
        }
    }
}
