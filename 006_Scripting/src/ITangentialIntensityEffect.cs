/*
 * Declares a tangential shape drawn into a 2D intensity effect, combining the tangential, render
 * and ratio-adapting interfaces.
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
    /// Makes a filled Tangent in a 2D effect.
    /// </summary>
    public interface ITangentialIntensityEffect : IIntensity2DEffect, IIntensity2DRenderEffect, ITangentialEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// A settable flag; this interface declares no default value for it.
    	/// </summary>
    	bool FillExterior { get; set; }
    }
}
