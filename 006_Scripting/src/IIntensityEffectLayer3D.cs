using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Utils.Configuration;

namespace Scripting
{
    /// <summary>
    /// The IIntensityEffectLayer3D gives access to all layer properties of a 3D intensity effect.
    /// </summary>
    public interface IIntensityEffectLayer3D : IEffectLayer, IPropertyAnimator
    {
        /// <summary>
        /// Switches this layer on or off in its layered effect, as the script can set it.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
