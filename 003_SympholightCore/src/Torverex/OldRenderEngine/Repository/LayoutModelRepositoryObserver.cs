// Stand-in for the product's renderer (Torverex.OldRenderEngine): a repository of the new engine
// fed from the layout model while active; it only keeps the ids, the new engine
// itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the layouts or their groups of the layout model into a repository of the new engine.
    /// </summary>
    public abstract class LayoutModelRepositoryObserver
    {
        private readonly LayoutModel _layoutModel;
        private readonly HashSet<Guid> _ids = new HashSet<Guid>();

        protected LayoutModelRepositoryObserver(LayoutModel layoutModel)
        {
            _layoutModel = layoutModel;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// The ids the repository holds.
        /// </summary>
        public IReadOnlyCollection<Guid> Ids
        {
            get { lock (_ids) { return _ids.ToArray(); } }
        }

        public void Activate()
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            _layoutModel.LayoutGroupsListChanged += OnChanged;
            ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged += OnChanged;
            Refresh();
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            IsActive = false;
            _layoutModel.LayoutGroupsListChanged -= OnChanged;
            ((INotifyCollectionChanged)_layoutModel.Layouts).CollectionChanged -= OnChanged;
            lock (_ids)
            {
                _ids.Clear();
            }
        }

        private void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// The ids of the layout model the repository holds.
        /// </summary>
        protected abstract IEnumerable<Guid> ReadIds(LayoutModel layoutModel);

        private void Refresh()
        {
            lock (_ids)
            {
                _ids.Clear();
                _ids.UnionWith(ReadIds(_layoutModel));
            }
        }
    }
}
