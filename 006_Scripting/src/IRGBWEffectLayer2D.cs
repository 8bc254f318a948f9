using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Utils.Configuration;

namespace Scripting
{
    /// <summary>
    /// The IRGBWEffectLayer2D gives access to all layer properties of a 2D rgbw effect.
    /// </summary>
    public interface IRGBWEffectLayer2D : IEffectLayer, IPropertyAnimator
    {
        /// <summary>
        /// Switches this layer on or off in its layered effect, as the script can set it.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
