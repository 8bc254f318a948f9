using Torverex.Content.Model;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
    /// <summary>
    /// An IRatioAdaptable supports adapting to an aspect ratio.
    /// </summary>
    public interface IRatioAdaptable : IRuntimeContentObject
    {
    	/// <summary>
    	/// How the effect uses the aspect ratio of its area.
    	/// </summary>
    	RatioUsages Ratio { get; set; }
    }
}
