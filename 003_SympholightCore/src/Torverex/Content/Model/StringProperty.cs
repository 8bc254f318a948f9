namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a text.
    /// </summary>
    public static class StringProperty
    {
        public static readonly ValueTypePropertyType<string> Type = new ValueTypePropertyType<string>("String");
    }
}
