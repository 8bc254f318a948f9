using System;
using System.Collections.Generic;

namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// A running workflow block, as seen from outside the engine.
    /// </summary>
    public interface IRuntimeBlock
    {
        Guid Id { get; }
        string DisplayName { get; }
        string Type { get; }
        IEnumerable<IRuntimePort> Ports { get; }
        IEnumerable<IRuntimeBlockProperty> Properties { get; }
    }
}
