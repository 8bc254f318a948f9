namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property referring to another content object; the referred object counts the
    /// reference while it is the value.
    /// </summary>
    public class ObjectRefDesignTimeProperty : DesignTimeProperty<DesignTimeContentObject>
    {
        public ObjectRefDesignTimeProperty(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
        }
    }
}
