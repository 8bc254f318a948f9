namespace Scripting
{
    using System;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadRect runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's rectangle control.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadRect : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets a zIndex of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        int ZIndex { get; set; }
    }
}
