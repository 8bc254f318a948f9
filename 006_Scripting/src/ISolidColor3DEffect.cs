/*
 * Declares a solid channel value effect for 3D color output; the color it applies is held in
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
    /// Sets color of 3D LED
    /// </summary>
    public interface ISolidColor3DEffect : ISolidChannelValueEffect, IColor3DEffect, IColor3DRenderEffect
    {
    	/// <summary>
    	/// Stored as a ProPhotoColor; this declaration applies no check to it.
    	/// </summary>
    	ProPhotoColor Value { get; set; }
    }
}
