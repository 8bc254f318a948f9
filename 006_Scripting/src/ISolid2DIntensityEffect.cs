/*
 * Declares a solid channel value effect for 2D intensity output; the level it applies is held in
 * Value.
 */
using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Sets an 2D LED to a certain intensity.
    /// </summary>
    public interface ISolid2DIntensityEffect : ISolidChannelValueEffect, IIntensity2DEffect, IIntensity2DRenderEffect
    {
    	/// <summary>
    	/// A settable HdrIntensity; this declaration applies no range check to the level.
    	/// </summary>
    	HdrIntensity Value { get; set; }
    }
}
