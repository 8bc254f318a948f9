/*
 * Extends IColorAndIntensityAsRgbwEffect for the 3D case with a settable ColorEffect runtime
 * content object.
 */
namespace Scripting
{
    public  interface IColorAndIntensityAsRgbw3DEffect : Scripting.IColorAndIntensityAsRgbwEffect
    {
        Torverex.Content.Model.RuntimeContentObject ColorEffect { get; set; }
    }
}
