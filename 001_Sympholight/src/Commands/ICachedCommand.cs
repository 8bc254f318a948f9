using System;

namespace Sympholight.Commands;

/// <summary>
/// A command that keeps its undo data in a folder of its own under the command cache.
/// </summary>
public interface ICachedCommand : ICommand
{
    Guid CacheId { get; }

    string GetCacheCommandPath();
}
