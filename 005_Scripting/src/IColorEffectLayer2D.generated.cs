/*
 * Adds a settable IsEnabled flag to the effect layer contract for 2D color layers.
 */
namespace Scripting
{
    public  interface IColorEffectLayer2D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
