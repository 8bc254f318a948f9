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
    /// Provide effects for 2D RGBW channels or add new virtual channels to a device.
    /// </summary>
    public interface IRGBWAChannel2DEffect : IRGBW2DTransformEffect, IRGBWAChannelEffect
    {
    	/// <summary>
    	/// Effect providing the RGBW channels; typed as a plain RuntimeContentObject, so the
    	/// compiler does not restrict which effect is assigned here.
    	/// </summary>
    	RuntimeContentObject Effect { get; set; }
    }
}
