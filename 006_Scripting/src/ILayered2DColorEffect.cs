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
    /// Overlay a number of child color 2D effect layers, laying on top of a background layer.
    /// All child layers are rendered on the background layer.
    /// </summary>
    public interface ILayered2DColorEffect : IColor2DEffect, IColor2DRenderEffect, ILayeredEffect
    {
    	/// <summary>
    	/// When false, the background layer is left out and only the child layers are rendered on
    	/// top of each other.
    	/// </summary>
    	bool IsBackgroundEnabled { get; set; }
    }
}
