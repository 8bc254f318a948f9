/*
 * Wraps a source effect, held in RgbwEffect, as a 1D color effect with the RGBW-to-RGB members
 * mixed in.
 */
using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;

namespace Scripting
{
    /// <summary>
    /// Decolorize a 1D RGBW effect: E.g. white channels.
    /// </summary>
    public interface IRGBWtoRGB1DEffect : IRgbwToRgbEffect, IColor1DEffect, IColor1DRenderEffect
    {
    	/// <summary>
    	/// Held as the base RuntimeContentObject type rather than a specific RGBW effect interface.
    	/// </summary>
    	RuntimeContentObject RgbwEffect { get; set; }
    }
}
