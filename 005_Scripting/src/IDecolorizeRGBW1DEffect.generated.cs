/*
 * Extends IDecolorizeRGBWAEffect for the 1D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IDecolorizeRGBW1DEffect : Scripting.IDecolorizeRGBWAEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
