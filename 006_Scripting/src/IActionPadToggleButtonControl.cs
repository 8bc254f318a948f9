namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadToggleButtonControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's toggle buttons.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadToggleButtonControl : IActionPadButtonSettings
    {
        /// <summary>
        /// Gets or sets a ToggleOnOffV2 of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        ApToggleState ToggleOnOffV2 { get; set; }
    }
}
