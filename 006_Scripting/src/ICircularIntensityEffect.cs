using System;

namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.IntensityEffects;

    /// <summary>
    /// Interface for managing CircularIntensityEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an intensity rendering effect. It creates an circular area of color.
    /// </remarks>
    [CLSCompliant(true)]
    public interface ICircularIntensityEffect : ICircularEffect, IRatioAdaptable, IIntensity2DRenderEffect
    {
        /// <summary>
        /// Gets or sets the FillExterior of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        bool FillExterior { get; set; }
    }
}
