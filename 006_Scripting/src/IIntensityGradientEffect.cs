using Torverex.Content.Model;
using Torverex.Content.Model.Color;
using Torverex.Scripting.Compatibility;
using System.Timers;
using Torverex.Content.Model.Transform;

namespace Scripting
{
    /// <summary>
    /// Fade from initial intensity (upstream) to a specified intensity
    /// </summary>
    public interface IIntensityGradientEffect : IIntensity1DEffect, IIntensity1DRenderEffect
    {
    	/// <summary>
    	/// Reverses the direction in which the gradient runs along the 1D line.
    	/// </summary>
    	bool InvertDirection { get; set; }
    }
}
