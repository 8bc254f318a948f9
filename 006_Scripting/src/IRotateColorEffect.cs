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
    /// Rotates a color effect by a specified angle.
    /// </summary>
    public interface IRotateColorEffect : IColor2DEffect, IColor2DRenderEffect, IRotateEffect
    {
    	/// <summary>
    	/// Rotation applied to the wrapped color effect; only a single angle is exposed, as the
    	/// effect is 2D.
    	/// </summary>
    	double Angle { get; set; }
    }
}
