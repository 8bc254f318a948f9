// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's effect
// repository, fed from the show's content while active; it only keeps the ids of the content
// objects, the new engine itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the content objects of the design-time content into the new engine's repository.
    /// </summary>
    public sealed class EffectRepositoryContentObserver
    {
        private readonly DesignTimeContent _content;
        private readonly HashSet<Guid> _ids = new HashSet<Guid>();

        public EffectRepositoryContentObserver(DesignTimeContent content)
        {
            _content = content;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// The ids of the content objects the repository holds.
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
            _content.ElementsChanged += OnElementsChanged;
            lock (_ids)
            {
                _ids.UnionWith(_content.Elements.Select(o => o.ID));
            }
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            IsActive = false;
            _content.ElementsChanged -= OnElementsChanged;
            lock (_ids)
            {
                _ids.Clear();
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (_ids)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    _ids.Clear();
                    _ids.UnionWith(_content.Elements.Select(o => o.ID));
                    return;
                }
                if (e.OldItems != null)
                {
                    _ids.ExceptWith(e.OldItems.OfType<DesignTimeContentObject>().Select(o => o.ID));
                }
                if (e.NewItems != null)
                {
                    _ids.UnionWith(e.NewItems.OfType<DesignTimeContentObject>().Select(o => o.ID));
                }
            }
        }
    }
}
