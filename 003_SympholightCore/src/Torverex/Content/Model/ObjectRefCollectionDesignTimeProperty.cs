using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property holding an ordered list of content objects. The list itself can't
    /// be changed; a new list replaces it.
    /// </summary>
    public class ObjectRefCollectionDesignTimeProperty : CollectionDesignTimePropertyBase<DesignTimeContentObject>
    {
        public ObjectRefCollectionDesignTimeProperty(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
        }
    }
}
