using Torverex.Content.Model;
using Torverex.Utils.Configuration;

namespace Scripting
{
    /// <summary>
    /// Public abstract interface for effect fades
    /// </summary>
    public interface IFadeConfiguration : IRuntimeContentObject
    {
        /// <summary>
        /// Specifies whether this fade is actually beeing applied to the effect the fade is configured to.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
