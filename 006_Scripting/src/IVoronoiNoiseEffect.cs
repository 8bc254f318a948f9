/*
 * Declares a noise effect that produces 2D intensity output, adding one balancing flag to the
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
    /// Interface for voronoi noise effect
    /// </summary>
    public interface IVoronoiNoiseEffect : IIntensity2DEffect, IIntensity2DRenderEffect
    {
    	/// <summary>
    	/// A settable flag; this interface declares no default value for it.
    	/// </summary>
    	bool Balanced { get; set; }
    }
}
