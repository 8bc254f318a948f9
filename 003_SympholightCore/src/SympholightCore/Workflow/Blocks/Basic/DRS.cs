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
    internal static class DRS
    {
        /// <summary>The block type.</summary>
        public static readonly IBlockType K;

        /// <summary>The colour input.</summary>
        public static readonly DataPortDescriptor<ProPhotoColor, ProPhotoColor> biq;

        /// <summary>The red, green, blue and alpha inputs (0 to 255).</summary>
        public static readonly Int64PortDescriptor bit;
        public static readonly Int64PortDescriptor biu;
        public static readonly Int64PortDescriptor M;
        public static readonly Int64PortDescriptor S;

        /// <summary>The visibility input.</summary>
        public static readonly InterchangeableInputDescriptor biv;

        /// <summary>The visibility output.</summary>
        public static readonly BoolPortDescriptor biw;

        /// <summary>The colour output.</summary>
        public static readonly DataPortDescriptor<ProPhotoColor, ProPhotoColor> D;

        /// <summary>The red, green, blue and alpha outputs (0 to 255).</summary>
        public static readonly Int64PortDescriptor O;
        public static readonly Int64PortDescriptor J;
        public static readonly Int64PortDescriptor F;
        public static readonly Int64PortDescriptor N;

        static DRS()
        {
            biq = new ColorPortDescriptor("Color", "Color", PortDirection.In, AllowedPortModes.Passive);
            bit = new Int64PortDescriptor("Red", "Red", PortDirection.In, AllowedPortModes.Passive);
            biu = new Int64PortDescriptor("Green", "Green", PortDirection.In, AllowedPortModes.Passive);
            M = new Int64PortDescriptor("Blue", "Blue", PortDirection.In, AllowedPortModes.Passive);
            S = new Int64PortDescriptor("Alpha", "Alpha", PortDirection.In, AllowedPortModes.Passive);
            biv = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Visible", "Visible", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Visible", "Visible", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Visible"),
                InterchangeableInputType.Port);
            biw = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            D = new ColorPortDescriptor("CurrentColor", "Current color", PortDirection.Out, AllowedPortModes.Active);
            O = new Int64PortDescriptor("CurrentRed", "Current red", PortDirection.Out, AllowedPortModes.Active);
            J = new Int64PortDescriptor("CurrentGreen", "Current green", PortDirection.Out, AllowedPortModes.Active);
            F = new Int64PortDescriptor("CurrentBlue", "Current blue", PortDirection.Out, AllowedPortModes.Active);
            N = new Int64PortDescriptor("CurrentAlpha", "Current alpha", PortDirection.Out, AllowedPortModes.Active);

            K = new BlockType("ApRectBlock", "Rectangle", true,
                new IPortDescriptor[] { biq, bit, biu, M, S, biw, D, O, J, F, N },
                new BlockPropertyDescriptor[0],
                new[] { biv });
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
