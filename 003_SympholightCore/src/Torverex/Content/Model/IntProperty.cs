namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a whole number.
    /// </summary>
    public static class IntProperty
    {
        public static readonly ValueTypePropertyType<int> Type = new ValueTypePropertyType<int>("Int");
    }
}
