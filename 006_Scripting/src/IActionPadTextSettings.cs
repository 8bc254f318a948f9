namespace Scripting
{
    using System;
    using Torverex.Content.Model;

    /// <summary>
    /// Interface for managing ProActionPadTextSettings runtime objects.
    /// </summary>
    /// <remarks>
    /// Text ellipsis trimming settings for ActionPad objects.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadTextSettings : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the TextEndEllipsis of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        bool TextEndEllipsis { get; set; }
    }
}
