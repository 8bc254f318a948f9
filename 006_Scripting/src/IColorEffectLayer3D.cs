namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.ScriptingValueTypes;
    
    /// <summary>
    /// Interface for managing IColorEffectLayer3D runtime objects.
    /// </summary>
    /// <remarks>
    /// Object is a 3D color effect rendering layer.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorEffectLayer3D : IEffectLayer
    {
        /// <summary>
        /// Gets or sets the IsEnabled of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        bool IsEnabled { get; set; }
    }
}
