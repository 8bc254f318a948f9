// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's fixture groups
// repository, fed from the layout model while active; it only keeps the ids, the new engine
// itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the fixture groups of the layout model into the new engine's repository.
    /// </summary>
    public sealed class FixtureRepositoryLayoutModelObserver
    {
        private readonly LayoutModel _layoutModel;
        private readonly HashSet<Guid> _ids = new HashSet<Guid>();

        public FixtureRepositoryLayoutModelObserver(LayoutModel layoutModel)
        {
            _layoutModel = layoutModel;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// The ids of the fixture groups the repository holds.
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

        private void Refresh()
        {
            lock (_ids)
            {
                _ids.Clear();
                _ids.UnionWith(_layoutModel.Layouts.SelectMany(l => l.Groups).Select(g => g.ID));
            }
        }
    }
}
