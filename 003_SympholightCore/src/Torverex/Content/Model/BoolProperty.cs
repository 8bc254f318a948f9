namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a truth value.
    /// </summary>
    public static class BoolProperty
    {
        public static readonly ValueTypePropertyType<bool> Type = new ValueTypePropertyType<bool>("Bool");
    }
}
