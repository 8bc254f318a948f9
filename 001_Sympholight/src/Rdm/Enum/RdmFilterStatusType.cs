using System;

namespace Sympholight.Rdm.Enum
{
    /// <summary>
    /// The status filters of the RDM view: the Show* values those of the device list (error,
    /// warning, ok), the others those of the topology tree.
    /// </summary>
    public enum RdmFilterStatusType
    {
        ShowError,

        ShowWarning,

        ShowOk,

        Disconnected,

        Unknown,

        Known,
    }
}
