namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a 2D size.
    /// </summary>
    public static class Size2DProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.Size2D> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.Size2D>("Size2D");
    }
}
