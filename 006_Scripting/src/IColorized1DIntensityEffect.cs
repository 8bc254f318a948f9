namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.IntensityEffects;
    
    /// <summary>
    /// Interface for managing Colorized1DIntensityEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 1D rendering effect. It takes an intensity effect and colorizes (adds color) it.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorized1DIntensityEffect : IColorizeEffect, IColor1DRenderEffect
    {
        /// <summary>
        /// Gets or sets the ColorizedEffect of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        RuntimeContentObject ColorizedEffect { get; set; }
    }
}
