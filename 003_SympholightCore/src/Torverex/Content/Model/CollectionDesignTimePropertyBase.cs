using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property holding an ordered list of values. The list itself can't be
    /// changed; a new list replaces it.
    /// </summary>
    public class CollectionDesignTimePropertyBase<T> : DesignTimeProperty<CollectionPropertyValue<T>>
    {
        public CollectionDesignTimePropertyBase(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
        }

        /// <summary>
        /// Replaces the list by a copy of <paramref name="items"/>.
        /// </summary>
        public void ReplaceCollection(IEnumerable<T> items)
        {
            Value = items == null ? null : new CollectionPropertyValue<T>(items);
        }
    }
}
