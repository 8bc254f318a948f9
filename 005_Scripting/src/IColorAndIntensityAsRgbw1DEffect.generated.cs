/*
 * Extends IColorAndIntensityAsRgbwEffect for the 1D case with a settable ColorEffect runtime
 * content object.
 */
namespace Scripting
{
    public  interface IColorAndIntensityAsRgbw1DEffect : Scripting.IColorAndIntensityAsRgbwEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
