using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property holding an ordered list of content objects. The list itself can't
    /// be changed; a new list replaces it.
    /// </summary>
    public class ObjectRefCollectionDesignTimeProperty : DesignTimeProperty<CollectionPropertyValue<DesignTimeContentObject>>
    {
        public ObjectRefCollectionDesignTimeProperty(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
        }

        /// <summary>
        /// Replaces the list by a copy of <paramref name="items"/>.
        /// </summary>
        public void ReplaceCollection(IEnumerable<DesignTimeContentObject> items)
        {
            Value = items == null ? null : new CollectionPropertyValue<DesignTimeContentObject>(items);
        }
    }
}
