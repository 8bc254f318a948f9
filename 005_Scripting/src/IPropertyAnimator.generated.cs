/*
 * Extends IRuntimeContentObject with a settable array of IPropertyKeyframing entries named
 * PropertyAnimations.
 */
namespace Scripting
{
    public  interface IPropertyAnimator : Scripting.IRuntimeContentObject
    {
        Scripting.IPropertyKeyframing[] PropertyAnimations { get; set; }
    }
}
