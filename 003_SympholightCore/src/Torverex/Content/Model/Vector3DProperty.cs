namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a 3D vector.
    /// </summary>
    public static class Vector3DProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.Vector3D> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.Vector3D>("Vector3D");
    }
}
