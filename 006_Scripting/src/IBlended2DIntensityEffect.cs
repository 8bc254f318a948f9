namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.ScriptingValueTypes;
    
    /// <summary>
    /// Interface for managing Blended2DIntensityEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// Blends two different 2D sequencies togther by adjusting the opacity and percentage.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IBlended2DIntensityEffect : IBlendedIntensityEffect, IIntensity2DTransformEffect
    {
        /// <summary>
        /// Gets or sets the Opacity of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        float Opacity { get; set; }
    }
}
