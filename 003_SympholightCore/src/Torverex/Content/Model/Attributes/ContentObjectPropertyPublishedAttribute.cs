namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// Marks a property that is published to clients outside the engine (web services, panels).
    /// </summary>
    public sealed class ContentObjectPropertyPublishedAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 1;

        public ContentObjectPropertyPublishedAttribute()
            : base(AttributeID)
        {
        }
    }
}
