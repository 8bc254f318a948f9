/*
 * Extends IColorizeEffect for 1D intensity with a settable ColorizedEffect runtime content object.
 */
namespace Scripting
{
    public  interface IColorized1DIntensityEffect : Scripting.IColorizeEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorizedEffect { get; set; }
    }
}
