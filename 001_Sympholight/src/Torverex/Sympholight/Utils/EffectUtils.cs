using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.Content.Model.IntensityEffects.BlendMethods;
using Torverex.Content.Model.RgbwEffects.BlendMethods;

namespace Torverex.Sympholight.Utils
{
    /// <summary>
    /// Helpers for the effects of the timeline.
    /// </summary>
    public static class EffectUtils
    {
        private static readonly ContentClass[] BlendMethodFamilies = { ColorBlendMethod.Class, IntensityBlendMethod.Class, RgbwBlendMethod.Class };

        /// <summary>
        /// The blend method type an effect with a blend method of type <paramref name="target"/> can
        /// take over from <paramref name="original"/>: the original's own type when both are blend
        /// methods of the same kind of effect (colour, intensity, RGBW), else null.
        /// </summary>
        public static ContentObjectType GetBasicClassFromType(ContentObjectType original, ContentObjectType target)
        {
            foreach (var family in BlendMethodFamilies)
            {
                if (target.ContentClass.IsKindOf(family))
                {
                    return original.ContentClass.IsKindOf(family) ? original : null;
                }
            }

            return null;
        }
    }
}
