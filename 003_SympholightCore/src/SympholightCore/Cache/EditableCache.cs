using System;

namespace SympholightCore.Cache
{
    /// <summary>
    /// An cache instance that can be stored and edited to a persistent share.
    /// </summary>
    public abstract class EditableCache
    {
        #region Data Members

        /// <summary>
        /// Every cache registers itself with this manager on construction.
        /// </summary>
        private readonly CacheManager _cacheManager;
        private int _cacheVersion = 0;
        private readonly string _cacheIdentifier;
        private bool _isDirty = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a EditableCache with a specific cache manager and identifier.
        /// </summary>
        /// <param name="cacheManager">A cache manager object. Must not be null.</param>
        /// <param name="cacheIdentifier">A valid identifer for this cache. Must not be null.</param>
        /// <exception cref="ArgumentNullException">When a cache manager object has not been specified.</exception>
        protected EditableCache(CacheManager cacheManager, string cacheIdentifier)
        {
            if (cacheManager == null)
            {
                throw new ArgumentNullException(nameof(cacheManager));
            }

            _cacheManager = cacheManager;
            // The identifier is not checked for null here; the manager uses it as dictionary key
            // and file name.
            _cacheIdentifier = cacheIdentifier;

            // Registration happens inside the base constructor, so loading from disk calls the
            // abstract LoadFromPersistentCache before the derived constructor has run.
            _cacheManager.RegisterCache(this);
        }

        public abstract Type GetPersistentCacheType();
        public abstract int GetPersistentCacheVersion();
        public abstract bool LoadFromPersistentCache(PersistentCache persistentCache);
        public abstract PersistentCache SaveToPersistentCache();
        protected abstract void OnClear();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the cache version.
        /// </summary>
        public int CacheVersion
        {
            get
            {
                return _cacheVersion;
            }
            protected set
            {
                _cacheVersion = value;
            }
        }

        /// <summary>
        /// Gets the identifier string of the cache.
        /// </summary>
        public string CacheIdentifier => _cacheIdentifier;

        /// <summary>
        /// Gets or protected sets whether the cache is dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            protected set
            {
                _isDirty = value;
            }
        }

        #endregion

        /// <summary>
        /// Clears memory, then deletes the file, then marks clean so the next auto-save does not
        /// rewrite it.
        /// </summary>
        public void Clear()
        {
            OnClear();
            _cacheManager.Clear(this);
            IsDirty = false;
        }

        public void WriteToDisk()
        {
            _cacheManager.WriteToDisk(this);
            // Marked clean even if the write failed, since the manager only logs errors.
            IsDirty = false;
        }
    }
}
