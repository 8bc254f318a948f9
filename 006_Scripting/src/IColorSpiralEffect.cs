using System;

namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;

    /// <summary>
    /// Interface for managing ColorSpiralEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is a color rendering effect. It creates a radial output pattern that emanates from a specified center point on the x and y axis of the 2D control plane and follows a spiral path.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorSpiralEffect : ISpiralEffect, IRatioAdaptable, IColor2DRenderEffect
    {
        /// <summary>
        /// Gets or sets the Radius of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        double Radius { get; set; }
    }
}
