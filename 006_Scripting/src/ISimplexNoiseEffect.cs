/*
 * Declares a noise effect that produces 2D intensity output, adding one speed value to the
 * intensity interfaces.
 */
using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.Sequence;

namespace Scripting
{
    /// <summary>
    /// Interface for simplex entropy effect
    /// </summary>
    public interface ISimplexNoiseEffect : IIntensity2DEffect, IIntensity2DRenderEffect
    {
    	/// <summary>
    	/// A plain double; this declaration places no bound on it.
    	/// </summary>
    	double Speed { get; set; }
    }
}
