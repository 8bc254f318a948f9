using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Devices.Common
{
    /// <summary>
    /// The output port of the device blocks that tells whether the block's target device is there:
    /// true while the device exists, is online and is available.
    /// </summary>
    internal static class DataPortOnline
    {
        public static readonly BoolPortDescriptor HasTargetConnection = new BoolPortDescriptor("HasTargetConnection", "Has target connection", PortDirection.Out, AllowedPortModes.Active);
    }
}
