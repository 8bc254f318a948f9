/*
 * Adds a settable IsEnabled flag to the effect layer contract for 3D RGBW layers.
 */
namespace Scripting
{
    public  interface IRGBWEffectLayer3D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
