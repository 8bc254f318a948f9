using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks
{
    /// <summary>
    /// Ports shared by the blocks that report a device of the show (the DALI observer): the id and
    /// the name of the device the block reports on. Their identifiers are this tree's own.
    /// </summary>
    internal static class DevicesDomainModelBlockTypes
    {
        public static readonly StringPortDescriptor IdPort = new StringPortDescriptor("DeviceId", "DeviceId", PortDirection.Out, AllowedPortModes.Active);

        public static readonly StringPortDescriptor NamePort = new StringPortDescriptor("DeviceName", "DeviceName", PortDirection.Out, AllowedPortModes.Active);
    }
}
