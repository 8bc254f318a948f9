namespace Torverex.Content.Model
{
    /// <summary>
    /// A kind of content object that can be created: a content class under a name.
    /// </summary>
    public class ContentObjectType
    {
        public ContentObjectType(string displayName, string identifier, ContentClass contentClass)
        {
            DisplayName = displayName;
            Identifier = identifier;
            ContentClass = contentClass;
        }

        public string DisplayName { get; }

        public string Identifier { get; }

        /// <summary>
        /// The name objects of this type are shown under (the display name).
        /// </summary>
        public string Name => DisplayName;

        public ContentClass ContentClass { get; }

        public override string ToString()
        {
            return Identifier;
        }
    }
}
