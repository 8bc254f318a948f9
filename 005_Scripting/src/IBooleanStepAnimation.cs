/*
 * Step animation contract whose read-write KeyFrames collection pairs a long key with a bool
 * value.
 */
using System.Collections.Generic;

namespace Scripting
{
    public interface IBooleanStepAnimation : IStepAnimation, IKeyFrameAnimation, IAnimationDescription, IRuntimeContentObject
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, bool>> KeyFrames { get; set; }
    }
}
