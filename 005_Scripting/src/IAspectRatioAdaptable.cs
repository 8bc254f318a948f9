/*
 * Contract exposing a read-write AspectRatioMode value named Ratio on the wrapped object.
 */
namespace Scripting
{
    public interface IAspectRatioAdaptable : IRuntimeContentObject
    {
        Torverex.Content.Model.ColorEffects.AspectRatioMode Ratio { get; set; }
    }
}
