namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// Marks a text property that holds several lines.
    /// </summary>
    public sealed class ContentObjectPropertyMultiLineAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 2;

        public ContentObjectPropertyMultiLineAttribute()
            : base(AttributeID)
        {
        }
    }
}
