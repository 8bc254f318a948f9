/*
 * Adds a settable IsEnabled flag to the effect layer contract for 2D intensity layers.
 */
namespace Scripting
{
    public  interface IIntensityEffectLayer2D : Scripting.IEffectLayer
    {
        bool IsEnabled { get; set; }
    }
}
