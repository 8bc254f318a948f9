/*
 * Adds a settable IsEnabled flag to the effect layer contract for 2D RGBW layers.
 */
namespace Scripting
{
    public  interface IRGBWEffectLayer2D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
