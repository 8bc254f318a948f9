/*
 * Gives each command its own cache folder. The constructor draws a fresh Guid, combines it with
 * the given root path and creates that directory, and GetCacheCommandPath returns that path
 * afterwards.
 */
using System;
using System.IO;

namespace Sympholight.Commands;

public abstract class AbstractCachedCommand : AbstractCommand, ICachedCommand
{
    private readonly string _commandCachePath;
    private readonly Guid _cacheId;

    protected AbstractCachedCommand(CommandManager.FocusDelegate focus, string commandCacheRootPath) : base(focus)
    {
        _cacheId = Guid.NewGuid();
        // CacheId reads _cacheId, so the Guid must be assigned on the line before this call or the
        // folder would be named after an empty Guid.
        _commandCachePath = CreateCacheDirectory(commandCacheRootPath, CacheId);
    }

    public Guid CacheId => _cacheId;

    public string GetCacheCommandPath() => _commandCachePath;

    private static string CreateCacheDirectory(string commandCacheRootPath, Guid id)
    {
        var fullPath = Path.Combine(commandCacheRootPath, id.ToString());
        if (!Directory.Exists(fullPath)) Directory.CreateDirectory(fullPath);
        return fullPath;
    }
}
