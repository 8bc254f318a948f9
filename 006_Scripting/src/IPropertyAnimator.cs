using Torverex.Content.Model;

namespace Scripting
{
    /// <summary>
    /// An IPropertyAnimator supports animating of its property values.
    /// </summary>
    public interface IPropertyAnimator : IRuntimeContentObject
    {
    	/// <summary>
    	/// Animations of this object's properties, one entry per keyframed property.
    	/// </summary>
    	IPropertyKeyframing[] PropertyAnimations { get; set; }
    }
}
