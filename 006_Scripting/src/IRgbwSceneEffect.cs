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
    /// Applies a scene, that is associated with a virtual Device, on the physical devices.
    /// </summary>
    public interface IRgbwSceneEffect : ISceneEffect, IRGBW2DEffect, IRGBW2DRenderEffect
    {
    	/// <summary>
    	/// Scene applied by this effect; typed as a plain RuntimeContentObject, so the compiler
    	/// does not enforce an RGBW scene.
    	/// </summary>
    	RuntimeContentObject Scene { get; set; }
    }
}
