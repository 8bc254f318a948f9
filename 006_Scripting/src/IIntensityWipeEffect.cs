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
    /// Wipes from an initial value (upstream) to a specified continue value, from a specified position in a specified direction.
    /// </summary>
    public interface IIntensityWipeEffect : IIntensity1DEffect, IIntensity1DRenderEffect
    {
    	/// <summary>
    	/// Width of the soft edge between the upstream value and the continue value; zero would
    	/// give a hard edge.
    	/// </summary>
    	double SoftEdgeWidth { get; set; }
    }
}
