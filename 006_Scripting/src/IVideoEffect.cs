using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Interface for Effects which display video and other moving images.
    /// </summary>
    public interface IVideoEffect : IColor2DEffect, IColor2DRenderEffect, IAspectRatioAdaptable
    {
        /// <summary>
        /// Gamma applied to the green channel of the video; the other channels have their own gamma
        /// values.
        /// </summary>
        double GammaGreen { get; set; }
    }
}
