namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadButtonControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's buttons.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadButtonControl : IActionPadButtonSettings
    {
        /// <summary>
        /// Gets or sets a GoToPage of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        string GoToPage { get; set; }
    }
}
