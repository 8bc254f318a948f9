namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;


    /// <summary>
    /// Interface for managing ProActionPadImageAlignment runtime objects.
    /// </summary>
    /// <remarks>
    /// Image alignment settings for ActionPad objects.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadImageAlignment : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the inactive image arrangement
        /// </summary>
        /// <remarks>
        /// Image arrangement mode: AspectAndFill, AspectFill, Fill, None.
        /// </remarks>
        ApArrangementMode InactiveImageArrangement { get; set; }
    }
}
