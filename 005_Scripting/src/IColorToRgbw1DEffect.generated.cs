/*
 * Extends IColorToRgbwEffect for the 1D case with a settable float WhiteOffset.
 */
namespace Scripting
{
    public  interface IColorToRgbw1DEffect : Scripting.IColorToRgbwEffect
    {
        float WhiteOffset { get; set; }
    }
}
