namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a 2D vector.
    /// </summary>
    public static class Vector2DProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.Vector2D> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.Vector2D>("Vector2D");
    }
}
