namespace Torverex.Content.Model
{
    /// <summary>
    /// Sets an object reference property of a new object to a new object of a given type.
    /// </summary>
    public class DesignTimeContentObjectPropertyInitializer
    {
        private readonly ContentObjectType _type;

        public DesignTimeContentObjectPropertyInitializer(ContentObjectType type)
        {
            _type = type;
        }

        internal void Initialize(DesignTimeProperty property)
        {
            var reference = property as ObjectRefDesignTimeProperty;
            if (reference != null && reference.Value == null)
            {
                reference.Value = property.OwnerObject.Owner.CreateObject(_type);
            }
        }
    }
}
