/*
 * Extends IDecolorizeEffect for the 3D case with a settable ColorEffect runtime content object.
 */
namespace Scripting
{
    public  interface IDecolorize3DEffect : Scripting.IDecolorizeEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
