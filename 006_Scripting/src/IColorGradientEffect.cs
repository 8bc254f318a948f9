using System;

namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;

    /// <summary>
    /// Interface for managing ColorGradientEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 1D color rendering effect.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorGradientEffect : IColor1DRenderEffect
    {
        /// <summary>
        /// Gets or sets the InvertDirection of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        bool InvertDirection { get; set; }
    }
}
