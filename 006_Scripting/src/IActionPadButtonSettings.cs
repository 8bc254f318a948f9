namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadButtonSettings runtime objects.
    /// </summary>
    /// <remarks>
    /// Settings for ActionPad buttons.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadButtonSettings : IActionPadControl, IActionPadTextSettings, IActionPadBackgroundImage, IActionPadImageAlignment
    {
        /// <summary>
        /// Gets or sets whether the currently selected button is enabled or not.
        /// </summary>
        /// <remarks>
        /// Disabling a button would prevent its use (clicking on it) in the ActionPad.
        /// </remarks>
        bool Enable { get; set; }
    }
}
