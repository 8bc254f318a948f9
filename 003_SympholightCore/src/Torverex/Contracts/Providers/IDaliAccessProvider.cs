using System;
using Torverex.Contracts.Dali;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// The DALI lines of the show and the configurations of their devices, for scripts and other
    /// parts that don't know the DALI manager.
    /// </summary>
    public interface IDaliAccessProvider
    {
        /// <summary>
        /// The DALI manager the lines come from (null: no lines).
        /// </summary>
        object DaliManager { get; set; }

        int LinesCount { get; }

        ILine LinesGetById(Guid id);

        ILine LinesGetByIdentifier(string identifier);

        ILine[] LinesGetAllLines();

        IDaliInputConfiguration ConfigurationsCreateInputConfiguration(InputInstanceTypes[] instances);

        bool ConfigurationsAssignConfiguration(Guid lineId, byte shortAddress, IDaliDeviceConfiguration configuration);
    }
}
