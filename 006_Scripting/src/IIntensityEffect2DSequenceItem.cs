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
    /// Position, orientation, scaling and animations of an intensity effect with 2D location. Sequence item of an effect sequence.
    /// </summary>
    public interface IIntensityEffect2DSequenceItem : IChannelGroupEffectSequenceItem, ISequenceItem, IChannelGroupEffect2DSequenceItem
    {
    	/// <summary>
    	/// Rotation of the effect inside its 2D location; the single Angle is the only orientation
    	/// value a 2D item exposes here.
    	/// </summary>
    	double Angle { get; set; }
    }
}
