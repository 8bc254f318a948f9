namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a long whole number.
    /// </summary>
    public static class LongProperty
    {
        public static readonly ValueTypePropertyType<long> Type = new ValueTypePropertyType<long>("Long");
    }
}
