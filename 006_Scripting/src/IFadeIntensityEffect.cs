using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Fade intensity from initial intensity (upstream) to a specified intensity
    /// </summary>

    public interface IFadeIntensityEffect : IRuntimeContentObject
    {
        /// <summary>
        /// Intensity the fade ends at; the start value is whatever the upstream effect delivers,
        /// not a property of this interface.
        /// </summary>
        HdrIntensity StopIntensity { get; set; }
    }
}
