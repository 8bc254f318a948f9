/*
 * Declares a polygon shape drawn into a 2D color effect, combining the polygon, render and
 * ratio-adapting interfaces.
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
    /// Renders a colored shape in a 2D effect.
    /// </summary>
    public interface IPolygonColorEffect : IColor2DEffect, IColor2DRenderEffect, IPolygonEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// A settable flag; this interface declares no default value for it.
    	/// </summary>
    	bool FillExterior { get; set; }
    }
}
