using System;

namespace Torverex.Contracts.Content.Effects
{
    /// <summary>
    /// An effect of the loaded project, as clients see it.
    /// </summary>
    public interface IEffect
    {
        Guid Id { get; }
    }
}
