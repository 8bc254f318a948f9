/*
 * Extends IColorToRgbwEffect for the 2D case with a settable float WhiteOffset.
 */
namespace Scripting
{
    public  interface IColorToRgbw2DEffect : Scripting.IColorToRgbwEffect
    {
        float WhiteOffset { get; set; }
    }
}
