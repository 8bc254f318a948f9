namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D RGBW effect rendering output of its own.
    /// </summary>
    public interface IRGBW1DRenderEffect : IRGBW1DEffect, IRenderEffect
    {
    }
}
