namespace Torverex.Content.Model
{
    /// <summary>
    /// One argument of a content object method.
    /// </summary>
    public sealed class ContentObjectMethodArgument
    {
        public ContentObjectMethodArgument(string name, ContentObjectPropertyType type, ContentObjectMethodArgumentDirection direction, string description)
        {
            Name = name;
            Type = type;
            Direction = direction;
            Description = description;
        }

        public string Name { get; }

        public ContentObjectPropertyType Type { get; }

        public ContentObjectMethodArgumentDirection Direction { get; }

        public string Description { get; }
    }
}
