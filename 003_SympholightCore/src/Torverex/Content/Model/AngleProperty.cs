namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of an angle in degrees.
    /// </summary>
    public static class AngleProperty
    {
        public static readonly ValueTypePropertyType<double> Type = new ValueTypePropertyType<double>("Angle");
    }
}
