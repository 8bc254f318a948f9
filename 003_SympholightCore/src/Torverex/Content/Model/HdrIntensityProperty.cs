namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of an intensity.
    /// </summary>
    public static class HdrIntensityProperty
    {
        public static readonly ValueTypePropertyType<Torverex.Scripting.Compatibility.HdrIntensity> Type = new ValueTypePropertyType<Torverex.Scripting.Compatibility.HdrIntensity>("HdrIntensity");
    }
}
