namespace Torverex.Content.Model
{
    /// <summary>
    /// A property descriptor with typed design-time and runtime values.
    /// </summary>
    public class ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> : ContentObjectPropertyDescriptor
    {
        public ContentObjectPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access,
            ContentObjectPropertyType<TDesignTimeValueType, TRuntimeValueType> type, TDesignTimeValueType initialValue,
            string description, string category = null)
            : base(identifier, displayName, access, type, description, category)
        {
            InitialValue = initialValue;
        }

        public TDesignTimeValueType InitialValue { get; }

        public new ContentObjectPropertyType<TDesignTimeValueType, TRuntimeValueType> Type
        {
            get { return (ContentObjectPropertyType<TDesignTimeValueType, TRuntimeValueType>)base.Type; }
        }

        public override object GetInitialValue()
        {
            return InitialValue;
        }
    }
}
