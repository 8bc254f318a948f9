namespace Scripting
{
    using System;
    using System.Collections.Generic;

    using Torverex.Content.Model;
    
    /// <summary>
    /// Interface for managing AngleLinearAnimation runtime objects.
    /// </summary>
    /// <remarks>
    /// Object is an angle animation that uses linear interpolation (it interpolates values between a from and a to values [start time and end time]).
    /// </remarks>
    [CLSCompliant(true)]
    public interface IAngleLinearAnimation : ILinearAnimation, IKeyFrameAnimation, IAnimationDescription, IRuntimeContentObject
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
