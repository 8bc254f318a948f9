namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a single precision number.
    /// </summary>
    public static class FloatProperty
    {
        public static readonly ValueTypePropertyType<float> Type = new ValueTypePropertyType<float>("Float");
    }
}
