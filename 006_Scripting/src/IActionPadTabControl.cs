namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadTabControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's tabs.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadTabControl : IActionPadBasic, IRuntimeContentObject, IActionPadGridSettings
    {
        /// <summary>
        /// Gets or sets a ImageResolution of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        ApTabAlignmentMode ImageResolution { get; set; }
    }
}
