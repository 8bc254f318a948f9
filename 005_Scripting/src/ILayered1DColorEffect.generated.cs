/*
 * Combines IColor1DRenderEffect and ILayeredEffect and adds a settable IsBackgroundEnabled flag.
 */
namespace Scripting
{
    public  interface ILayered1DColorEffect : Scripting.IColor1DRenderEffect, Scripting.ILayeredEffect
    {
        bool IsBackgroundEnabled { get; set; }
    }
}
