namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of the border widths of a rectangle.
    /// </summary>
    public static class Thickness2DProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.Thickness2D> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.Thickness2D>("Thickness2D");
    }
}
