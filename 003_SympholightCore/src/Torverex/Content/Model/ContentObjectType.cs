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

        public ContentClass ContentClass { get; }

        public override string ToString()
        {
            return Identifier;
        }
    }
}
