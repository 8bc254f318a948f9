using Torverex.Content.Model;
using Torverex.Content.Model.Sequence;

namespace Scripting
{
    /// <summary>
    /// Defines the start and end position of an effect inside a sequence.
    /// </summary>
    public interface ISequenceItem : IPropertyAnimator
    {
    	/// <summary>
    	/// Fade used when the item ends; typed as a plain RuntimeContentObject.
    	/// </summary>
    	RuntimeContentObject FadeOutConfiguration { get; set; }
    }
}
