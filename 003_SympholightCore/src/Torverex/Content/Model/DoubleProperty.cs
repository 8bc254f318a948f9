namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a double precision number.
    /// </summary>
    public static class DoubleProperty
    {
        public static readonly ValueTypePropertyType<double> Type = new ValueTypePropertyType<double>("Double");
    }
}
