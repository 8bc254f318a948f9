using System;

namespace Scripting
{
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadFaderControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's fader.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadFaderControl : IActionPadControl, IActionPadBasic, IRuntimeContentObject, IActionPadRect
    {
        /// <summary>
        /// Gets or sets a showTrackBar of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        bool ShowTrackBar { get; set; }
    }
}
