using System;

namespace Sympholight.Rdm.Enum
{
    /// <summary>
    /// The device states of the RDM view: the Show* values are the status filters of the device
    /// list (error, warning, ok), the others the device status shown in the topology tree.
    /// </summary>
    public enum RdmFilterStatusType
    {
        ShowError,

        ShowWarning,

        ShowOk,

        Disconnected,

        Unknown,

        Known,

        RdmFilterStatus_Unknown,

        RdmFilterStatus_Ok,

        RdmFilterStatus_Error,
    }
}
