/*
 * Declares a spiral effect that renders 2D intensity output; IRatioAdaptable adds the aspect ratio
 * setting, and this interface adds a radius.
 */
using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
    /// <summary>
    /// Makes a spiral generating a 2D intensity effect.
    /// </summary>
    public interface IIntensitySpiralEffect : ISpiralEffect, IIntensity2DEffect, IIntensity2DRenderEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// A plain double; this declaration places no range on it.
    	/// </summary>
    	double Radius { get; set; }
    }
}
