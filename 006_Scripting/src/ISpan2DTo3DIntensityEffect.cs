/*
 * Declares a 3D intensity effect that embeds a 2D effect, held in _2DEffect, and takes its aspect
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
    /// Uses a 2D effect in a 3D effect.
    /// </summary>
    public interface ISpan2DTo3DIntensityEffect : IIntensity3DEffect, IIntensity3DRenderEffect, ISpan2DTo3DEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// Typed as the base RuntimeContentObject, so this declaration does not limit it to 2D
    	/// effects.
    	/// </summary>
    	RuntimeContentObject _2DEffect { get; set; }
    }
}
