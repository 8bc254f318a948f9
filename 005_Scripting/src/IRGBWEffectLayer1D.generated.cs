/*
 * Adds a settable IsEnabled flag to the effect layer contract for 1D RGBW layers.
 */
namespace Scripting
{
    public  interface IRGBWEffectLayer1D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
