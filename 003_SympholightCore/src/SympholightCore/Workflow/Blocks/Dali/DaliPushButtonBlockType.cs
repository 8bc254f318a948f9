using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Block type of the push-button block of a DALI input device (OSM button or standard push
    /// button): the on-value of the button and an event for each of its actions.
    /// </summary>
    internal static class DaliPushButtonBlockType
    {
        public static readonly BoolPortDescriptor OnValuePort = new BoolPortDescriptor("OnValue", "OnValue", PortDirection.Out);
        public static readonly EventOutPortDescriptor PressPort = new EventOutPortDescriptor("Press", "Press");
        public static readonly EventOutPortDescriptor ReleasePort = new EventOutPortDescriptor("Release", "Release");
        public static readonly EventOutPortDescriptor ShortPressPort = new EventOutPortDescriptor("ShortPress", "ShortPress");
        public static readonly EventOutPortDescriptor PressReleasedPort = new EventOutPortDescriptor("PressReleased", "PressReleased");
        public static readonly EventOutPortDescriptor HoldPort = new EventOutPortDescriptor("Hold", "Hold");
        public static readonly EventOutPortDescriptor StopHoldPort = new EventOutPortDescriptor("StopHold", "StopHold");

        public static readonly IBlockType BlockType = new BlockType("DaliPushButton", "DaliPushButton", false,
            new IPortDescriptor[] { OnValuePort, PressPort, ReleasePort, ShortPressPort, PressReleasedPort, HoldPort, StopHoldPort });
    }
}
