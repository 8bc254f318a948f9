namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property that refers to one content object of a class.
    /// </summary>
    public class ObjectRefPropertyDescriptor : ContentObjectPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject>
    {
        public ObjectRefPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, ContentClass contentClass, string description, string category = null)
            : base(identifier, displayName, access, new ObjectRefPropertyType(contentClass), null, description, category)
        {
        }

        public ContentClass ContentClass
        {
            get { return ((ObjectRefPropertyType)Type).ContentClass; }
        }
    }
}
