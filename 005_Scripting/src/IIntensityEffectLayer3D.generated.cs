/*
 * Adds a settable IsEnabled flag to the effect layer contract for 3D intensity layers.
 */
namespace Scripting
{
    public  interface IIntensityEffectLayer3D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
