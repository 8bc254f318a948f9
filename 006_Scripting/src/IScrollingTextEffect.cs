using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
    /// <summary>
    /// Scroll text in a 2D effect
    /// </summary>
    public interface IScrollingTextEffect : IIntensity2DEffect, IIntensity2DRenderEffect
    {
        /// <summary>
        /// Whether the text is drawn with anti-aliasing.
        /// </summary>
        bool AntiAlias { get; set; }
    }
}
