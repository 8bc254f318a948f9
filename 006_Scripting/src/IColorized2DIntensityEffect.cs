namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.IntensityEffects;
    
    /// <summary>
    /// Interface for managing Colorized2DIntensityEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 2D rendering effect. It takes an intensity effect and colorizes (adds color) it.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorized2DIntensityEffect : IColorizeEffect, IColor2DRenderEffect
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
