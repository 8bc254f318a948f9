namespace Scripting
{
    using System;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's control base object for serialization.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadControl : IActionPadBasic, IActionPadRect
    {
        /// <summary>
        /// Gets or sets a ActionPadParent of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        RuntimeContentObject ActionPadParent { get; set; }
    }
}
