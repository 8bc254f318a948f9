namespace Scripting
{
    using System;

    using Torverex.Content.Model;

    /// <summary>
    /// Interface for managing ProActionPadBasic runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's base object for serialization.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadBasic : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the last updated of the content instance.
        /// </summary>
        /// <remarks>
        /// This is used to identify the last updated timeframe.  This is used as the media will not have the same md5 sum and the client's need to check.
        /// </remarks>
        int LastUpdated { get; set; }
    }
}
