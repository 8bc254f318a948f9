using System;
using System.Collections.Generic;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Rdm.Model;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    /// <summary>
    /// Caches existing <see cref="RdmObserverBasicContentUpdater"/> instances when multiple observer blocks are requesting the same <see cref="LayoutGroup"/>.
    /// </summary>
    /// <remarks>
    /// This prevents having unnecessary condition calls for validation on the relavent rdm model attributes.
    /// </remarks>
    internal sealed class RdmObserverBasicContentUpdaterCache : IDisposable
    {
        /// <summary>
        /// Tracks one shared updater and how many observer blocks currently hold it; the entry is
        /// dropped only when that count falls to zero.
        /// </summary>
        private class CacheEntry
        {
            public CacheEntry(RdmObserverBasicContentUpdater updater)
            {
                this._updater = updater;
                // The block that causes the entry to be created is its first holder, so the count
                // starts at one rather than zero.
                ReferenceCount = 1;
            }

            public int ReferenceCount
            {
                get { return _refCount; }
                set { _refCount = value; }
            }

            public RdmObserverBasicContentUpdater Updater
            {
                get { return _updater; }
            }

            private int _refCount;
            private readonly RdmObserverBasicContentUpdater _updater;
        }

        /// <summary>
        /// Creates and returns a <see cref="RdmObserverBasicContentUpdaterCache"/>.
        /// </summary>
        public RdmObserverBasicContentUpdaterCache( ISystemModel deviceConfigManager, RdmModelManager rdmModelManager )
        {
            this._deviceConfigManager = deviceConfigManager;
            this._rdmModelManager = rdmModelManager;
        }

        /// <summary>
        /// Disposes this instance and underlying <see cref="RdmObserverBasicContentUpdater"/> instances.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing, so each cached updater is disposed at most once by this
            // method.
            if (this._disposed == true)
                return;

            this._disposed = true;

            lock (this._cacheEntries)
            {
                // Every updater still cached is disposed whatever its reference count, so blocks
                // that still hold one keep a disposed instance.
                foreach (CacheEntry entry in this._cacheEntries.Values)
                {
                    entry.Updater.Dispose();
                }

                this._cacheEntries.Clear();
            }
        }

        /// <summary>
        /// Retreives an existing <see cref="RdmObserverBasicContentUpdater"/> from the cache, or creates a new one and adds it.
        /// </summary>
        public void Get( LayoutGroup target, out RdmObserverBasicContentUpdater updater )
        {
            updater = null;
            // A null group yields a null updater and leaves the cache unchanged; callers must
            // check for null before using it.
            if (target != null)
            {
                lock (_cacheEntries)
                {
                    CacheEntry cacheEntry;

                    // Entries are keyed by group ID, so two LayoutGroup objects with the same ID
                    // share a single updater.
                    if (this._cacheEntries.TryGetValue(target.ID, out cacheEntry) == false)
                    {
                        updater = this.createCI(target);
                        this._cacheEntries[target.ID] = new CacheEntry(updater);
                    }
                    else
                    {
                        updater = cacheEntry.Updater;
                        // Each successful Get on an existing entry must be matched by exactly one
                        // Release, or the updater is never disposed.
                        cacheEntry.ReferenceCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Reduces the reference count of the observer for the specified group, and removes it from the cache if necessary.
        /// </summary>
        public void Release( ref RdmObserverBasicContentUpdater updater )
        {
            if (updater != null)
            {
                // The cache entry is found through the updater's current group, so that group must
                // still carry the same ID it had when the updater was obtained.
                LayoutGroup target = updater.CurrentGroup;

                if (target != null)
                {
                    lock (this._cacheEntries)
                    {
                        CacheEntry cacheEntry;

                        if (this._cacheEntries.TryGetValue(target.ID, out cacheEntry))
                        {
                            cacheEntry.ReferenceCount--;
                            // Removing the entry before disposing means a later Get for the same
                            // group creates a fresh updater instead of returning the disposed one.
                            if (cacheEntry.ReferenceCount <= 0)
                            {
                                this._cacheEntries.Remove(target.ID);

                                cacheEntry.Updater.Dispose();
                            }
                        }
                    }
                }

                // The caller's reference is cleared even when no matching entry was found, so a
                // second Release through the same variable does nothing.
                updater = null;
            }
        }

        #region Private Methods

        /// <summary>
        /// Creates a new <see cref="RdmObserverBasicContentUpdater"/> instance and returns it.
        /// </summary>
        private RdmObserverBasicContentUpdater createCI( LayoutGroup target )
        {
            return new RdmObserverBasicContentUpdater(target, this._deviceConfigManager, this._rdmModelManager);
        }

        #endregion

        private bool _disposed = false;
        /// <summary>
        /// All reads and writes of this dictionary happen under a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, CacheEntry> _cacheEntries = new Dictionary<Guid, CacheEntry>();

        private readonly RdmModelManager _rdmModelManager;
        private readonly ISystemModel _deviceConfigManager;
    }
}
