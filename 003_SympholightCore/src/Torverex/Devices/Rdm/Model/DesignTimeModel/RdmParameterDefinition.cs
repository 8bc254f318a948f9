using Torverex.Devices.Rdm.Enum;

namespace Torverex.Devices.Rdm.Model.DesignTimeModel
{
    /// <summary>
    /// An RDM parameter the program reads from the devices, with the priority its reading gets
    /// unless the show sets another.
    /// </summary>
    public sealed class RdmParameterDefinition
    {
        public RdmParameterDefinition(RdmParameterId parameterId, RdmParameterPriority defaultSchedulerPriority)
        {
            ParameterId = parameterId;
            DefaultSchedulerPriority = defaultSchedulerPriority;
        }

        public RdmParameterId ParameterId { get; }

        public RdmParameterPriority DefaultSchedulerPriority { get; }
    }
}
