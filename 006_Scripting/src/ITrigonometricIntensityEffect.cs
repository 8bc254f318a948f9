using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;

namespace Scripting
{
    /// <summary>
    /// Computes sin() or cos() of the x-position of the LED multiplied by time and speed
    /// </summary>
    public interface ITrigonometricIntensityEffect : IIntensity1DEffect, IIntensity1DRenderEffect
    {
        /// <summary>
        /// Factor multiplied with time and x-position before sin() or cos() is taken.
        /// </summary>
        double Speed { get; set; }
    }
}
