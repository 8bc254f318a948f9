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
    /// Position, orientation, scaling and animations of an intensity effect with 3D location. Sequence item of an effect sequence.
    /// </summary>
    public interface IIntensityEffect3DSequenceItem : IChannelGroupEffectSequenceItem, ISequenceItem, IChannelGroupEffect3DSequenceItem
    {
    	/// <summary>
    	/// Roll of the effect in 3D; it is one of the orientation values, alongside whatever the
    	/// inherited 3D item interface declares.
    	/// </summary>
    	double Roll { get; set; }
    }
}
