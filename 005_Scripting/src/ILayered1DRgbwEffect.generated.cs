/*
 * Combines IRGBW1DRenderEffect and ILayeredEffect and adds a settable IsBackgroundEnabled flag.
 */
namespace Scripting
{
    public  interface ILayered1DRgbwEffect : Scripting.IRGBW1DRenderEffect, Scripting.ILayeredEffect
    {
        bool IsBackgroundEnabled { get; set; }
    }
}
