/*
 * Extends IColorAndIntensityAsRgbwEffect for the 2D case with a settable ColorEffect runtime
 * content object.
 */
namespace Scripting
{
    public  interface IColorAndIntensityAsRgbw2DEffect : Scripting.IColorAndIntensityAsRgbwEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
