namespace Scripting
{
    using System;
    using System.Collections.Generic;

    using Torverex.Content.Model;
    
    /// <summary>
    /// Interface for managing AngleStepAnimation runtime objects.
    /// </summary>
    /// <remarks>
    /// Object is an angle animation that uses step interpolation (it uses a single index value that is active).
    /// </remarks>
    [CLSCompliant(true)]
    public interface IAngleStepAnimation : IStepAnimation, IKeyFrameAnimation, IAnimationDescription, IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the KeyFrames of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames { get; set; }
    }
}
