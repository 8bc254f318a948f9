namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D RGBW effect rendering output of its own.
    /// </summary>
    public interface IRGBW2DRenderEffect : IRGBW2DEffect, IRenderEffect
    {
    }
}
