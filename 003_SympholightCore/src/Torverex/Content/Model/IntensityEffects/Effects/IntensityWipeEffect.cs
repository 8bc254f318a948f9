using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect wiping over its target.
    /// </summary>
    public static class IntensityWipeEffect
    {
        public static readonly ContentClass Class = new ContentClass("IntensityWipeEffect", "IntensityWipeEffect", "An intensity effect wiping over its target.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("OutIntensity", "OutIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null),
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("InIntensity", "InIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null),
                new DoublePropertyDescriptor("SoftEdgeWidth", "SoftEdgeWidth", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("IntensityWipeEffect", "IntensityWipeEffect", Class);
    }
}
