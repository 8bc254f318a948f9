/*
 * Adds a settable IsEnabled flag to the effect layer contract for 1D intensity layers.
 */
namespace Scripting
{
    public  interface IIntensityEffectLayer1D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
