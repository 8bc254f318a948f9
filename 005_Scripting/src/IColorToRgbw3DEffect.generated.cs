/*
 * Extends IColorToRgbwEffect for the 3D case with a settable float WhiteOffset.
 */
namespace Scripting
{
    public  interface IColorToRgbw3DEffect : Scripting.IColorToRgbwEffect
    {
        float WhiteOffset { get; set; }
    }
}
