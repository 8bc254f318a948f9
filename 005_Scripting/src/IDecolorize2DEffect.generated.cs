/*
 * Extends IDecolorizeEffect for the 2D case with a settable ColorEffect runtime content object.
 */
namespace Scripting
{
    public  interface IDecolorize2DEffect : Scripting.IDecolorizeEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
