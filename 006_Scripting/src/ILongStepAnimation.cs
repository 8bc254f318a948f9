using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Utils.Configuration;

namespace Scripting
{
    /// <summary>
    /// Interface for a step property animation
    /// </summary>
    public interface ILongStepAnimation : IStepAnimation
    {
        /// <summary>
        /// Collection of keyframe/value pairs. Sorted by framenr with the earliest entry first.
        /// </summary>
        CollectionPropertyValue<KeyValuePair<Int64, long>> KeyFrames { get; set; }
    }
}
