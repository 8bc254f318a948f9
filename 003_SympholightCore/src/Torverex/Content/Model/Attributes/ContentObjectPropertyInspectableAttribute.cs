namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// Marks a property that the property editor shows.
    /// </summary>
    public sealed class ContentObjectPropertyInspectableAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 0;

        public ContentObjectPropertyInspectableAttribute()
            : base(AttributeID)
        {
        }
    }
}
