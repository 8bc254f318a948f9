/*
 * Extends IRgbwToRgbEffect for the 2D case with a settable RgbwEffect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBWtoRGB2DEffect : Scripting.IRgbwToRgbEffect
    {
        Torverex.Content.Model.RuntimeContentObject RgbwEffect { get; set; }
    }
}
