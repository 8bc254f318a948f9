using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Utils.Configuration;
using System;
using System.Collections.Generic;

namespace Scripting
{
    /// <summary>
    /// Interface for a step property animation
    /// </summary>
    public interface IVectorStepAnimation : IStepAnimation, IVectorAnimation
    {
        /// <summary>
        /// Collection of keyframe/value pairs. Sorted by framenr with the earliest entry first.
        /// </summary>
        CollectionPropertyValue<KeyValuePair<Int64, double>> KeyFrames { get; set; }
    }
}
