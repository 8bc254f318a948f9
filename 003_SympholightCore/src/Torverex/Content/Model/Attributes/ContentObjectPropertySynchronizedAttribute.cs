namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// Marks a property whose runtime value is synchronized between the instances of a cooperation.
    /// </summary>
    public sealed class ContentObjectPropertySynchronizedAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 6;

        public ContentObjectPropertySynchronizedAttribute()
            : base(AttributeID)
        {
        }
    }
}
