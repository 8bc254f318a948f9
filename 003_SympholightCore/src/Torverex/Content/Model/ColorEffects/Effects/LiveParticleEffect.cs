using Torverex.Contracts.Internal;
using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect of particles simulated live.
    /// </summary>
    public static class LiveParticleEffect
    {
        public static readonly ContentClass Class = new ContentClass("LiveParticleEffect", "LiveParticleEffect", "A colour effect of particles simulated live.", RenderEffect.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("LiveParticleEffect", "LiveParticleEffect", Class);

        /// <summary>
        /// The live simulation is part of the renderer, which is not rebuilt here, so the effect is
        /// never available.
        /// </summary>
        public static bool IsAvailable(IPathHelper pathHelper)
        {
            return false;
        }
    }
}
