/*
 * Declares a 3D intensity effect contract that also carries the RGBW decolorize members, and adds
 * one settable Effect reference.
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
    /// Remove Color from Colored LED, Mixes RGB to White.
    /// </summary>
    public interface IDecolorizeRGBW3DEffect : IDecolorizeRGBWAEffect, IIntensity3DEffect, IIntensity3DRenderEffect
    {
    	/// <summary>
    	/// Typed as the base RuntimeContentObject rather than a specific effect interface.
    	/// </summary>
    	RuntimeContentObject Effect { get; set; }
    }
}
