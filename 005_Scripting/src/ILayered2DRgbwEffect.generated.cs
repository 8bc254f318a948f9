/*
 * Combines IRGBW2DRenderEffect and ILayeredEffect and adds a settable IsBackgroundEnabled flag.
 */
namespace Scripting
{
    public  interface ILayered2DRgbwEffect : Scripting.IRGBW2DRenderEffect, Scripting.ILayeredEffect
    {
        bool IsBackgroundEnabled { get; set; }
    }
}
