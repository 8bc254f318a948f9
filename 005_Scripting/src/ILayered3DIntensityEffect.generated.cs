/*
 * Combines IIntensity3DRenderEffect and ILayeredEffect and adds a settable IsBackgroundEnabled
 * flag.
 */
namespace Scripting
{
    public  interface ILayered3DIntensityEffect : Scripting.IIntensity3DRenderEffect, Scripting.ILayeredEffect
    {
        bool IsBackgroundEnabled { get; set; }
    }
}
