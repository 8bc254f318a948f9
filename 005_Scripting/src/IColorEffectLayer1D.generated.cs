/*
 * Adds a settable IsEnabled flag to the effect layer contract for 1D color layers.
 */
namespace Scripting
{
    public  interface IColorEffectLayer1D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
