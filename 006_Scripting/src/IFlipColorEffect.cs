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
    /// Flip a 2D color effect horizontally or vertically.
    /// </summary>
    public interface IFlipColorEffect : IColor2DEffect, IColor2DRenderEffect, IFlipEffect
    {
    	/// <summary>
    	/// If true, flip vertically. Otherwise, flip horizontally.
    	/// </summary>
    	bool FlipVertically { get; set; }
    }
}
