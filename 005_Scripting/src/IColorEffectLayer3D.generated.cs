/*
 * Adds a settable IsEnabled flag to the effect layer contract for 3D color layers.
 */
namespace Scripting
{
    public  interface IColorEffectLayer3D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
