/*
 * Declares a text effect rendered as 2D intensity, which extends the intensity interfaces with one
 * integer sharpness setting.
 */
using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;

namespace Scripting
{
    /// <summary>
    /// Scroll text in a 2D effect
    /// </summary>
    public interface IRunningTextEffect : IIntensity2DEffect, IIntensity2DRenderEffect
    {
        /// <summary>
        /// An integer setting; this declaration applies no range check to it.
        /// </summary>
        int Sharpness { get; set; }
    }
}
