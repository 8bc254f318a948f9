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
    /// Provide effects for 3D RGBA channels or add new virtual channels to a device.
    /// </summary>
    public interface IRGBAChannel3DEffect : IColor3DTransformEffect, IRGBAChannelEffect
    {
    	/// <summary>
    	/// Effect providing the channels; typed as a plain RuntimeContentObject, so the compiler
    	/// does not restrict which effect is assigned.
    	/// </summary>
    	RuntimeContentObject Effect { get; set; }
    }
}
