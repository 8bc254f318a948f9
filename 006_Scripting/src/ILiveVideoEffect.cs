using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Interface for the effect which is intended to project live video feeds via NDI onto the lightpanels.
    /// </summary>
    public interface ILiveVideoEffect : IColor2DEffect, IColor2DRenderEffect, IAspectRatioAdaptable
    {
    	/// <summary>
    	/// Gamma applied to the green channel of the live feed; the other channels have their own
    	/// gamma values.
    	/// </summary>
    	double GammaGreen { get; set; }
    }

}
