/*
 * Builds FreeTextValueRuntimeBlock instances for the UNE.adk block type and gives each one the
 * value cache currently chosen by CacheName. Caches are created and released through the lifetime
 * manager's CacheManager.
 */
using SympholightCore.AppConfiguration;
using SympholightCore.Cache.ValueBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class ValueBlockFactory : RuntimeBlockFactory
    {
        private readonly CoreLifetimeManager lifetimeManager;

        public ValueBlockEditableCache ValueBlockEditableCache
        {
            get
            {
                return cache;
            }
            private set
            {
                cache = value;
            }
        }
		
        private string cacheName;
		
        private ValueBlockEditableCache cache;

        public ValueBlockFactory(CoreLifetimeManager lifetimeManager)
            : base(UNE.adk)
        {
            this.lifetimeManager = lifetimeManager;
        }

        public string CacheName
        {
            get
            {
                return cacheName;
            }
            set
            {
                // Only a changed name does anything. The old cache is written to disk and
                // unregistered before a new one is made, and blocks created earlier keep their old
                // instance.
                if (!(value == cacheName))
                {
                    cacheName = value;
                    if (ValueBlockEditableCache != null)
                    {
                        ValueBlockEditableCache.WriteToDisk();
                        lifetimeManager.CacheManager.UnRegisterCache(ValueBlockEditableCache);
                        ValueBlockEditableCache = null;
                    }
                    ValueBlockEditableCache = new ValueBlockEditableCache(lifetimeManager.CacheManager, cacheName);
                }
            }
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object toolboxItem, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            // Passes the current cache, which stays null until CacheName has been set once.
            return new FreeTextValueRuntimeBlock(model, initializer, id, toolboxItem, scheduleMode, parentId, ValueBlockEditableCache);
        }
    }
}
