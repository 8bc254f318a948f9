/*
 * Extends IPropertyAnimator for sequence items with a settable FadeOutConfiguration runtime
 * content object.
 */
namespace Scripting
{
    public  interface ISequenceItem : Scripting.IPropertyAnimator
    {
        Torverex.Content.Model.RuntimeContentObject FadeOutConfiguration { get; set; }
    }
}
