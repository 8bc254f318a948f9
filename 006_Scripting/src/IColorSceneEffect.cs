namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;

    /// <summary>
    /// Interface for managing ColorSceneEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is a color rendering effect. It visualizes as a specific scene for a specific device and its channel. All devices in the scene other than the specific device will be zero (off).
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorSceneEffect : ISceneEffect, IColor2DRenderEffect
    {
        /// <summary>
        /// Gets or sets the Scene of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        RuntimeContentObject Scene { get; set; }
    }
}
