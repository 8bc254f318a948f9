/*
 * Declares a color fade for 1D output, extending the 1D color interfaces with a rate given in
 * cycles per second.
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
    /// Fade between given color.
    /// </summary>
    public interface ISolidColorFadeEffect : IColor1DEffect, IColor1DRenderEffect
    {
    	/// <summary>
    	/// A double; this declaration places no bound on zero or negative rates.
    	/// </summary>
    	double CyclesPerSecond { get; set; }
    }
}
