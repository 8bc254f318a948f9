/*
 * Linear animation contract whose read-write KeyFrames collection pairs a long key with a double
 * angle value.
 */
using System.Collections.Generic;

namespace Scripting
{
    public interface IAngleLinearAnimation : ILinearAnimation, IKeyFrameAnimation, IAnimationDescription, IRuntimeContentObject
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames { get; set; }
    }
}
