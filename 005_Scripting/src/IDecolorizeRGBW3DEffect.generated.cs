/*
 * Extends IDecolorizeRGBWAEffect for the 3D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IDecolorizeRGBW3DEffect : Scripting.IDecolorizeRGBWAEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
