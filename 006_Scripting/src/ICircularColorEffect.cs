using System;

namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;

    /// <summary>
    /// Interface for managing CircularColorEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is a color rendering effect. It creates an circular area of color.
    /// </remarks>
    [CLSCompliant(true)]
    public interface ICircularColorEffect : ICircularEffect, IRatioAdaptable, IColor2DRenderEffect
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
