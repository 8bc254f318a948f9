/*
 * Extends IDecolorizeEffect for the 1D case with a settable ColorEffect runtime content object.
 */
namespace Scripting
{
    public  interface IDecolorize1DEffect : Scripting.IDecolorizeEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
