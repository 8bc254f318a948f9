/*
 * Combines IIntensity1DRenderEffect and ILayeredEffect and adds a settable IsBackgroundEnabled
 * flag.
 */
namespace Scripting
{
    public  interface ILayered1DIntensityEffect : Scripting.IIntensity1DRenderEffect, Scripting.ILayeredEffect
    {
        bool IsBackgroundEnabled { get; set; }
    }
}
