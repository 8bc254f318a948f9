/*
 * Declares a 2D intensity effect that embeds a 1D effect, held in _1DEffect, and takes its aspect
 * ratio setting from IRatioAdaptable.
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
    /// Uses a 1D effect in a 2D effect.
    /// </summary>
    public interface ISpan1DTo2DIntensityEffect : IIntensity2DEffect, IIntensity2DRenderEffect, ISpan1DTo2DEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// Typed as the base RuntimeContentObject, so this declaration does not limit it to 1D
    	/// effects.
    	/// </summary>
    	RuntimeContentObject _1DEffect { get; set; }
    }
}
