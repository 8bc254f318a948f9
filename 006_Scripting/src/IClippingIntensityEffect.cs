using System;
using Torverex.Content.Model.IntensityEffects;

namespace Scripting
{
    using Torverex.Content.Model;

    /// <summary>
    /// Interface for managing ClippingIntensityEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an intensity rendering effect. It creates a horizontal (on the X axis) or vertically (on the Y axis) colored region.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IClippingIntensityEffect : IClippingEffect, IIntensity2DRenderEffect
    {
        /// <summary>
        /// Gets or sets the SizeY of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        double SizeY { get; set; }
    }
}
