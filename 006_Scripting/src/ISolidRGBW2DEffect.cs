/*
 * Declares a solid channel value effect for 2D RGBW output; the RGBW color it applies is held in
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
    /// Sets RGBW of 2D LED
    /// </summary>
    public interface ISolidRGBW2DEffect : ISolidChannelValueEffect, IRGBW2DEffect, IRGBW2DRenderEffect
    {
    	/// <summary>
    	/// Stored as an RgbwColor; this declaration applies no check to it.
    	/// </summary>
    	RgbwColor Value { get; set; }
    }
}
