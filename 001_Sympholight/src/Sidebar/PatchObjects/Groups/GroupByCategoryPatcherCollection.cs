/*
 * Keeps a category group's patchers in a hash set, so an item is held at most once and enumeration
 * order is not fixed. Adding gives a patcher without a parent the group's Patcher as its parent; a
 * patcher that already has a parent keeps it. Removing clears the parent only when the item was
 * really in the set. Count, Contains, CopyTo and enumeration read the set directly.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Sidebar.PatchObjects.Groups
{
    /// <summary>
    /// <see cref="PatchGroup"/>-object.
    /// </summary>
    public sealed class GroupByCategoryPatcherCollection : PatcherCollection
    {
        /// <summary>
        /// Gets all objects inside this <see cref="PatchGroup"/>-object.
        /// </summary>
        public IEnumerable<PatcherBase> Values => _values;
        private readonly HashSet<PatcherBase> _values;
        private readonly PatchGroup _parentCategory;
        private readonly IPropertyDataAccessor[] _propertyDataAccessors;
        
        ///<inheritdoc/>
        public GroupByCategoryPatcherCollection(PatchGroup parentCategory)
        {
            _values = new HashSet<PatcherBase>();
            _parentCategory = parentCategory;
            _propertyDataAccessors = new IPropertyDataAccessor[0];
        }

        /// <inheritdoc/>
        public override int Count => _values.Count;
        /// <inheritdoc/>
        public override bool IsReadOnly => false;

        /// <inheritdoc/>
        public override void Add(PatcherBase item)
        {
            _values.Add(item);
            // This check runs even when the set already held the item, so re-adding a parentless
            // patcher still attaches it.
            if(item.Parent == null)
            {
                item.Parent = _parentCategory.Patcher;
            }
        }

        /// <inheritdoc/>
        public override void Clear()
        {
            // Parents of the cleared items stay as they were, unlike in Remove.
            _values.Clear();
        }

        /// <inheritdoc/>
        public override bool Contains(PatcherBase item)
        {
            return _values.Contains(item);
        }

        /// <inheritdoc/>
        public override void CopyTo(PatcherBase[] elems, int index)
        {
            _values.CopyTo(elems, index);
        }

        /// <inheritdoc/>
        public override IEnumerator<PatcherBase> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        /// <inheritdoc/>
        public override bool Remove(PatcherBase item)
        {
            var removed = _values.Remove(item);
            if (removed)
            {
                // Reached only when the item was found, so removing a patcher from another group
                // leaves its parent alone.
                item.Parent = null;
            }
            return removed;
        }
    }
}
