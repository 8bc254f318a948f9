namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a ProPhoto colour.
    /// </summary>
    public static class ProPhotoColorProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.ProPhotoColor> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.ProPhotoColor>("ProPhotoColor");
    }
}
