using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Sympholight.Rdm
{
    /// <summary>
    /// The RDM views' names: the element of the core's RDM model that holds a device's status
    /// messages, and the severity texts the status-message list shows and filters by.
    /// </summary>
    internal static class Constants
    {
        internal static readonly string StatusMessagesElementId = RdmElement.GetIdentifier(RdmParameterId.StatusMessages);

        internal const string Errors = "Error";

        internal const string Warnings = "Warning";

        internal const string Advisories = "Advisory";
    }
}
