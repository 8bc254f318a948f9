namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;
    using Torverex.Content.Model.IntensityEffects;

    /// <summary>
    /// Interface for managing BitmapEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is a 2D color effect. It stretches an image over a plane to create a color effect.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IBitmapEffect : IColor2DRenderEffect, IAspectRatioAdaptable
    {
        /// <summary>
        /// Gets or sets the GammaGreen of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        double GammaGreen { get; set; }
    }
}
