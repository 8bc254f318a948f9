using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding an ordered list of content objects of a class.
    /// </summary>
    public class ObjectRefCollectionPropertyDescriptor : ContentObjectPropertyDescriptor<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>
    {
        public ObjectRefCollectionPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, ContentClass contentClass, string description, string category = null)
            : base(identifier, displayName, access, new ObjectRefCollectionPropertyType(contentClass), null, description, category)
        {
        }

        /// <summary>
        /// Holds objects of the class of <paramref name="type"/>, starting with <paramref name="initialValue"/>.
        /// </summary>
        public ObjectRefCollectionPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, ContentObjectType type, CollectionPropertyValue<DesignTimeContentObject> initialValue, string description)
            : base(identifier, displayName, access, new ObjectRefCollectionPropertyType(type.ContentClass), initialValue, description, null)
        {
        }

        public ContentClass ContentClass
        {
            get { return ((ObjectRefCollectionPropertyType)Type).ContentClass; }
        }
    }
}
