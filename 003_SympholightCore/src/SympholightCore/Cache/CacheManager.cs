/*
 * Keeps a registry of caches keyed by their identifier and mirrors each one to an XML file named
 * after that identifier with a ".cache" extension in the base directory. A cache is read from its
 * file when it registers, and written back when it unregisters, once a minute by a background
 * thread, and when the manager is disposed. The dictionary is guarded by _syncRoot, while file
 * reads and writes for one cache lock on that cache object itself. If the base directory cannot be
 * created, the path is set to null, the auto-save thread is not started, and every load, write and
 * delete is skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using log4net;

namespace SympholightCore.Cache
{
    /// <summary>
    /// A cache manager class that handles storage of all cache instances.
    /// </summary>
    public sealed class CacheManager : IDisposable
    {
        #region Data Members
        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, EditableCache> _caches = new Dictionary<string, EditableCache>();
        private WaitHandle[] _handles;
        private WaitHandle _stopHandle;
        private bool _disposed;
        private Thread _autoSaveThread;
        private volatile bool _stopAutoSaveThread;
        private string _cacheBasePath;
        private static ILog _log = LogManager.GetLogger(
            "SympholightCore.Cache", "CacheManager");
        
        #endregion

        #region Constructors

        public CacheManager(string cacheBasePath)
        {
             _cacheBasePath = cacheBasePath;
            // The stop event is the only entry in _handles, so WaitAny returning index 0 in the
            // worker always means a stop request.
            _stopHandle = new ManualResetEvent(false);
            _handles = new WaitHandle[] { _stopHandle };

            try
            {
                if (!Directory.Exists(cacheBasePath))
                {
                    Directory.CreateDirectory(cacheBasePath);
                }

                _log.Info("Cache directory set to \"" + cacheBasePath + "\".");

                StartAutoSaveThread();
            }
            catch (Exception)
            {
                // A null base path makes WriteToDisk, Clear and LoadFromDisk return without
                // touching the disk.
                _cacheBasePath = null;
                _log.Warn("Cannot create cache directory \"" + cacheBasePath + "\", cache will not be persisted to disk.");
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                // Caches are flushed while the worker may still be running; the wait handles are
                // closed only after StopAutoSaveThread, so the worker is not left waiting on a
                // disposed event.
                WriteAllCachesToDisk();

                StopAutoSaveThread();

                foreach (var waitHandle in _handles)
                {
                    waitHandle.Close();
                    waitHandle.Dispose();
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the base directory where caches are stored.
        /// </summary>
        public string CacheBaseDirectory => _cacheBasePath;

        #endregion

        #region Public Methods

        public void StartAutoSaveThread()
        {
            try
            {
                // Any running worker is signalled first; the event is reset only afterwards,
                // otherwise the new thread would see the still-set event and exit on its first
                // wait.
                StopAutoSaveThread();

                _stopAutoSaveThread = false;
                ((EventWaitHandle)_stopHandle).Reset();

                _autoSaveThread = new Thread(AutoSaveThreadWork);
                _autoSaveThread.Name = "CacheManager.AutoSaveThread";
                _autoSaveThread.Start();
            }
            catch (Exception tex)
            {
                _log.Debug("Failed to start CacheManager.AutoSaveThread: " + tex.Message);
            }
        }

        public void StopAutoSaveThread()
        {
            try
            {
                if (_autoSaveThread != null)
                {
                    ((EventWaitHandle)_stopHandle).Set();
                    this._stopAutoSaveThread = true;

                    // Waits only up to 50 ms; the field is cleared in the finally block whether or
                    // not the thread has exited by then.
                    _autoSaveThread.Join(50);
                }
            }
            catch (Exception tex)
            {
                _log.Debug("Failed to stop CacheManager.AutoSaveThread: " + tex.Message);
                // Abort is reached only when signalling or joining threw.
                _autoSaveThread?.Abort();
            }
            finally
            {
                _autoSaveThread = null;
            }
        }

        public void RegisterCache(EditableCache cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            lock (_syncRoot)
            {
                // A second cache with the same identifier is rejected, and the first one stays
                // registered.
                if (_caches.ContainsKey(cache.CacheIdentifier))
                {
                    throw new ArgumentException("There is another cache instance registered for this cache identifier.");
                }

                // The dictionary lock is released before loading, so file reading happens under
                // the cache's own lock only. EditableCache calls this from its constructor, so
                // loading runs before the derived constructor body.
                _caches.Add(cache.CacheIdentifier, cache);
            }

            // load cache from file
            LoadFromDisk(cache);
        }

        public void UnRegisterCache(EditableCache cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            
            // Flushing happens before removal so pending changes are not lost; an identifier that
            // is not registered is simply ignored.
            WriteToDisk(cache);

            lock (_syncRoot)
            {
                if( _caches.ContainsKey( cache.CacheIdentifier ) )
                {
                    _caches.Remove( cache.CacheIdentifier );
                }
            }
        }

        /// <summary>
        /// Flushes a cache to disk.
        /// </summary>
        public void WriteToDisk(EditableCache cache)
        {
            if (cache != null)
            {
                lock (cache)
                {
                    // Clean caches are not rewritten. For identifier "colors", the file is
                    // Path.Combine(base, "colors.cache"), and FileMode.Create truncates any
                    // earlier file.
                    if (cache.IsDirty && (!String.IsNullOrEmpty(this.CacheBaseDirectory)))
                    {
                        try
                        {
                            string filePath = Path.Combine(this.CacheBaseDirectory, cache.CacheIdentifier + ".cache");
                            var persistentCache = cache.SaveToPersistentCache();

                            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                            {
                                persistentCache.SaveToXml(stream);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Write failures are logged and swallowed, so callers and the
                            // auto-save loop keep running.
                            _log.Error("Failed to write cache \"" + cache.CacheIdentifier + "\" to disk:", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flushes all registered caches to disk.
        /// </summary>
        public void WriteAllCachesToDisk()
        {
            // _syncRoot is held for the whole flush, so registering or unregistering waits until
            // every cache has been written.
            lock (_syncRoot)
            {
                foreach (EditableCache cache in this._caches.Values)
                {
                    WriteToDisk(cache);
                }
            }
        }

        /// <summary>
        /// Clears cache from disk.
        /// </summary>
        public void Clear(EditableCache cache)
        {
            if (cache != null && !String.IsNullOrEmpty(this.CacheBaseDirectory))
            {
                try
                {
                    lock (cache)
                    {
                        string filePath = Path.Combine(CacheBaseDirectory, cache.CacheIdentifier + ".cache");

                        // File.Delete does not throw when the file is absent, so clearing a
                        // never-saved cache is a no-op.
                        File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Failed to clear cache \"" + cache.CacheIdentifier + "\" on disk:", ex);
                }
            }
        }

        #endregion

        #region Thread Method

        private void AutoSaveThreadWork()
        {
            while (!_stopAutoSaveThread)
            {
                try
                {
                    // The timeout is 60,000 ms; on timeout WaitAny returns WaitHandle.WaitTimeout
                    // rather than 0, so each quiet minute falls through to a full flush.
                    int index = WaitHandle.WaitAny(_handles, 1000 * 60);

                    if (index == 0 && _handles[index] == _stopHandle)
                    {
                        _stopAutoSaveThread = true;
                        break;
                    }

                    // Reached on every timeout, so the flush repeats about once a minute until the
                    // stop event is set.
                    WriteAllCachesToDisk();

                }
                catch (Exception tex)
                {
                    _log.Debug("Caught exception in CacheManager.AutoSaveThread: " + tex.Message);
                }
            }
        }

        #endregion

        #region Helpers

        private void LoadFromDisk(EditableCache cache)
        {
            if (!String.IsNullOrEmpty(this.CacheBaseDirectory))
            {
                try
                {
                    lock (cache)
                    {
                        string filePath = Path.Combine(this.CacheBaseDirectory, cache.CacheIdentifier + ".cache");
                        if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        {
                            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                var persistentCache = PersistentCache.FromXml(stream);
                                // Only files whose format version is exactly 1 are applied; other
                                // versions are ignored and the cache keeps its constructed state.
                                if (persistentCache != null && persistentCache.Version == 1)
                                {
                                    cache.LoadFromPersistentCache(persistentCache);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any read or deserialization failure is logged at Info level and the cache is
                    // left as constructed.
                    _log.Info("Failed to load base data for cache \"" + cache.CacheIdentifier + "\":");
                }
            }
        }

        #endregion

    }
}
