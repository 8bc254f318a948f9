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
    /// Take Intensity as W from a 3D LED, Red Green Blue LEDs are turned off
    /// </summary>
    public interface IIntensityAsW3DEffect : IIntensityAsWEffect, IRGBW3DEffect, IRGBW3DRenderEffect
    {
    	/// <summary>
    	/// Effect whose intensity is taken as W; typed as a plain RuntimeContentObject, so the
    	/// compiler does not restrict which effect is assigned.
    	/// </summary>
    	RuntimeContentObject Effect { get; set; }
    }
}
