namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadIFrameControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's IFrame.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadIFrameControl : IActionPadControl, IActionPadBasic, IRuntimeContentObject, IActionPadRect
    {
        /// <summary>
        /// Gets or sets the Url of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        string URL { get; set; }
    }
}
