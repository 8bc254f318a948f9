using Torverex.Devices.Rdm.Enum;

namespace Torverex.Devices.Rdm.Model.DesignTimeModel
{
    /// <summary>
    /// The priority chosen in the show for reading one RDM element of a device.
    /// </summary>
    public sealed class RdmDesignTimePrioritySetting
    {
        public RdmDesignTimePrioritySetting(string rdmElementIdentifier, RdmParameterPriority priority, RdmDesignTimeModel model)
        {
            RdmElementIdentifier = rdmElementIdentifier;
            Priority = priority;
            Model = model;
        }

        public string RdmElementIdentifier { get; }

        public RdmParameterPriority Priority { get; }

        public RdmDesignTimeModel Model { get; }
    }
}
