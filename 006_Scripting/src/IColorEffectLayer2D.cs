namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.ScriptingValueTypes;
    
    /// <summary>
    /// Interface for managing IColorEffectLayer2D runtime objects.
    /// </summary>
    /// <remarks>
    /// Object is a 2D color effect rendering layer.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorEffectLayer2D : IEffectLayer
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
