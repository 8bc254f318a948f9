using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;

namespace Scripting
{
    /// <summary>
    /// Displays a 2D effect of particles.
    /// </summary>
    public interface ILiveParticleEffect : IColor2DEffect, IColor2DRenderEffect
    {
        /// <summary>
        /// Adds one particle at runtime; its color is given as separate red, green and blue
        /// components rather than a color object.
        /// </summary>
        void CreateParticle(double offset, double size, double velocity, double gravity, double colorRed, double colorGreen, double colorBlue);
    }
}
